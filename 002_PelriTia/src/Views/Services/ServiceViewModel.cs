/*
 * View model for a bus service page that mirrors the state held in an IMapService. Navigation
 * parameters are stored by ApplyQueryAttributes and handed to the map service on the next
 * OnAppearing, then cleared so they are applied once. While the page is shown, it listens to the
 * map service's PropertyChanged and to three messenger messages, and rebuilds its list of journey
 * stops when the route or departure changes. OnDisappearing removes those same subscriptions and
 * stops vehicle tracking, so the two calls must stay paired. Commands pass user choices to the map
 * service or to navigation.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using MibeNo;
using Microsoft.Maui.Animations;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Maps;
using static PelriTia.Models.WeakReferenceMessages;
using PelriTia.Services;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Dynamic;
using static PelriTia.Services.IStyleService;


namespace PelriTia.Views.Services;

public partial class ServiceViewModel : BaseViewModel, IQueryAttributable
{

    /// <summary>
    /// Defaults to true, so the map service is reset on appearing unless a caller passes
    /// AndReset=false or the page is reached by popping back.
    /// </summary>
    private bool AndReset = true;

    [ObservableProperty]
    private List<TripJourney> directions;

    [ObservableProperty]
    private bool multipleJourneys;

    [ObservableProperty]
    private string searchString;

    [ObservableProperty]
    private bool showStopsLabelVisible;


    /// <summary>
    /// Holds a query value until OnAppearing passes it to the map service and sets it back to null.
    /// </summary>
    private string? VehicleRef;
    private string? TMCString;
    public ObservableCollection<JourneyItem> Items { get; set; } = new();
    /// <summary>
    /// Key made from the direction, route Id and departure Id last shown in Items; it lets
    /// UpdateItemList skip rebuilding when nothing changed.
    /// </summary>
    private string _listHash;

    public IAsyncRelayCommand MultipleJourneysInfoCommand { get; }
    public IAsyncRelayCommand TimetableCommand { get; }
    public IAsyncRelayCommand StepBackCommand { get; }
    public IAsyncRelayCommand<JourneyItem> SelectedStopCommand { get; }
    public IAsyncRelayCommand<Direction> SelectedDirectionCommand { get; }
    public IAsyncRelayCommand VehicleDetailsCommand { get; }
    public IMapService MapService { get; }
    /// <summary>
    /// Set by the view; it receives a list index, which is -1 when FindIndex finds no match.
    /// </summary>
    public Action<int?> ScrollTo;

    public ServiceViewModel(IServiceProvider serviceProvider, IMapService mapService) : base(serviceProvider)
    {
        MultipleJourneysInfoCommand = new AsyncRelayCommand(MultipleJourneysInfoCommandAsync);
        TimetableCommand = new AsyncRelayCommand(TimetableCommandAsync);
        StepBackCommand = new AsyncRelayCommand(StepBackCommandAsync);
        SelectedStopCommand = new AsyncRelayCommand<JourneyItem>(SelectedStopCommandAsync);
        SelectedDirectionCommand = new AsyncRelayCommand<Direction>(SelectedDirectionCommandAsync);
        VehicleDetailsCommand = new AsyncRelayCommand(VehicleDetailsCommandAsync);
        MapService = mapService;
    }

    private async Task MultipleJourneysInfoCommandAsync()
    {
        await Snackbar.Make("There are multiple journeys on this service. We are unable to match to a single one, so we are showing the longest journey. To select a single journey you can click a vehicle, or a specific departure from a stop.", duration: TimeSpan.FromSeconds(15)).Show();

    }

    private async Task TimetableCommandAsync()
    {
        // Opens the timetable only when the current service has a non-null TimetablePdf; otherwise
        // the command does nothing.
        if (MapService?.CurrentService?.TimetablePdf is { } pdf)
        {
            await navigationService.GoToUrl(pdf, BrowserLaunchMode.SystemPreferred);
        }
    }

    private async Task StepBackCommandAsync()
    {
        MapService.StepBack();
    }

    private async Task SelectedDirectionCommandAsync(Direction direction)
    {
        // A new direction clears the stop, vehicle, route and departure selections so none from
        // the old direction carry over.
        this.MapService.SetSelectedDirection(direction);
        this.MapService.SetSelectedAtcocode(null);
        this.MapService.SetSelectedVehicleRef(null);
        this.MapService.SetSelectedRoute(null);
        this.MapService.SetSelectedDeparture(null);
    }

    private async Task SelectedStopCommandAsync(JourneyItem item)
    {
        if (item is not null)
        {
            var atcocode = item.Stop.AtcoCode;
            this.MapService.SetSelectedAtcocode(atcocode);
            // Passes the current TMC list, or an empty list when there is none, so the departures
            // page always gets a list.
            await navigationService.GoToAsync("BusStopDepartures", new Dictionary<string, object>
                {
                    { "AtcoCode", atcocode },
                    { "TMC", MapService.SelectedTMC ?? new List<string>() },
                    { "Direction", MapService.SelectedDirection }
                });
        }
    }

    private async Task VehicleDetailsCommandAsync()
    {
        if (this.MapService.SelectedVehicleRef != null)
        {
            // Marshals to the UI thread, since this method is also called from the vehicle-tapped
            // message handler.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                this.popupService.ShowPopup<VehicleViewModel>(Shell.Current, options: IStyleService.DefaultPopupOptions);
            });
        }

    }



    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // AndReset and TMC are removed whatever their type, but VehicleRef is removed only when it
        // is a string.
        if (query.TryGetValue("AndReset", out object andReset))
        {
            if (andReset is bool reset)
            {
                this.AndReset = reset;
            }
            query.Remove("AndReset");
        }

        if (query.TryGetValue("TMC", out object tmc))
        {
            // A TicketMachine contributes its Code; a plain string is used as is; any other type
            // is ignored.
            if (tmc is TicketMachine ticketMachine)
            {
                this.TMCString = ticketMachine.Code;
            }
            else if (tmc is string tmcString)
            {
                this.TMCString = tmcString;
            }
            query.Remove("TMC");
        }

        if (query.TryGetValue("VehicleRef", out object vehicleRef))
        {
            if (vehicleRef is string vehicleString)
            {
                this.VehicleRef = vehicleString;
                query.Remove("VehicleRef");
            }
        }

    }

    internal override async Task OnAppearing()
    {
        // Runs on the thread pool without awaiting, so OnAppearing returns at once and exceptions
        // here are not observed by the caller.
        _ = Task.Run(() =>
        {
            // Skipping the reset on Pop or PopToRoot keeps the map's selections when the user
            // comes back to this page.
            if (!new[] { Microsoft.Maui.Controls.ShellNavigationSource.Pop, Microsoft.Maui.Controls.ShellNavigationSource.PopToRoot }.Contains(navigationService.LastNavigationSource) && this.AndReset == true)
            {
                this.MapService.Reset();
            }

            if (navigationService.LastNavigationSource == Microsoft.Maui.Controls.ShellNavigationSource.ShellItemChanged)
            {
                this.MapService.AllowBustracker = true;
            }



            (this.MapService as MapService).PropertyChanged += MapService_PropertyChanged;

            // The TMC is applied before the vehicle ref, and each stored value is cleared right
            // after use.
            this.MapService.StartVehicleTracking();
            RegisterEvents();
            if (TMCString != null)
            {
                this.MapService.SetSelectedTMC(TMCString);
                TMCString = null;
            }

            if (VehicleRef != null)
            {
                this.MapService.SetSelectedVehicleRef(VehicleRef);
                // Reads CurrentVehicle straight after setting the vehicle ref, to look up its
                // trip.
                this.MapService.TryGetTripFromVehicle(MapService.CurrentVehicle);
                VehicleRef = null;
            }

        });
    }

    private void RegisterEvents()
    {
        WeakReferenceMessenger.Default.Register<ScrollToMessage>(this, (r, m) =>
        {
            this.ScrollTo.Invoke(m.Value);
        });

        WeakReferenceMessenger.Default.Register<MapBusStopTappedMessage>(this, (r, m) =>
        {
            var atcocode = m.Value;
            // With stops listed, a tapped stop scrolls the list to it (index -1 if absent); with
            // an empty list, the tap opens the all-departures page for that stop instead.
            List<JourneyItem> items = Items?.ToList();
            if (items?.Count > 0)
            {
                var index = items.FindIndex(x => x.Stop.AtcoCode == atcocode);
                ScrollTo?.Invoke(index);
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await this.navigationService.GoToAsync("BusStopDeparturesAll", new Dictionary<string, object>
                    {
                        { "AtcoCode", atcocode }
                    });
                });
            }
        });

        WeakReferenceMessenger.Default.Register<MapVehicleTappedMessage>(this, (r, m) =>
        {
            // Scrolls to the current position; the details popup opens only when a TMC is
            // selected, and the call is not awaited.
            InvokeScroll();
            if (MapService.SelectedTMC != null)
            {
                VehicleDetailsCommandAsync();
            }
        });
    }

    private void InvokeScroll()
    {
        // Copies Items to a List to use FindIndex; the target is the first item whose There is
        // true.
        List<JourneyItem> items = Items?.ToList();
        if (items?.Count > 0)
        {
            var index = items.FindIndex(x => x.There == true);
            ScrollTo?.Invoke(index);
        }
    }

    internal override async Task OnDisappearing()
    {
        WeakReferenceMessenger.Default.Unregister<ScrollToMessage>(this);
        WeakReferenceMessenger.Default.Unregister<MapVehicleTappedMessage>(this);
        WeakReferenceMessenger.Default.Unregister<MapBusStopTappedMessage>(this);
        this.MapService.StopVehicleTracking();
        (this.MapService as MapService).PropertyChanged -= MapService_PropertyChanged;
    }

    private void MapService_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var mapService = (MapService)sender;
        if (e.PropertyName == "VisibleRegion")
        {
            if (Items.Count <= 0)
            {
                // Nearby stops show only when no journey is listed and the visible radius is at
                // most 2 km: at 1.5 km stops show and the label hides, at 5 km stops hide and the
                // label shows.
                if (mapService.VisibleRegion.Radius.Kilometers <= Distance.FromKilometers(2).Kilometers)
                {
                    mapService?.ShowNearbyStops();
                    ShowStopsLabelVisible = false;
                }
                else
                {
                    mapService?.HideNearbyStops();
                    ShowStopsLabelVisible = true;
                }
            }
            else
            {
                mapService?.HideNearbyStops();
                ShowStopsLabelVisible = false;
            }
        }

        if (e.PropertyName == "SelectedDirection")
        {
            // Keeps every direction except the selected one, so Directions lists the alternatives.
            this.Directions = this.MapService.CurrentService?.Directions.Where(x => x.Direction != this.MapService.SelectedDirection).ToList();
        }

        if (e.PropertyName == "SelectedRoute")
        {
            // True only when more than one current route exists, which drives the
            // multiple-journeys notice.
            this.MultipleJourneys = mapService.CurrentRoutes?.Count > 1;
        }

        if (e.PropertyName == "CurrentRoute" || e.PropertyName == "CurrentDeparture")
        {
            // UpdateItemList returns an Action built from the sender, which runs on the UI thread
            // because Items is bound to the view.
            MainThread.BeginInvokeOnMainThread(UpdateItemList(mapService));
        }

    }


    private Action UpdateItemList(MapService mapService)
    {
        return () =>
        {
            var direction = mapService.SelectedDirection;
            var route = mapService.CurrentRoute;
            var departure = mapService.CurrentDeparture;

            // For example, a direction that renders as D, route Id 12 and no departure give
            // "D_12_".
            var currentListHash = $"{direction}_{route?.Id}_{departure?.Id}";

            // Clears the list when there is no direction, or when the key holds nothing but
            // underscores.
            if (direction == null || String.IsNullOrEmpty(currentListHash.Replace("_", "")))
            {
                Items.Clear();
                _listHash = null;
                return;
            }

            var routeStops = (route?.Items ?? new List<JourneyItem>());
            var scheduleStops = (departure?.Items ?? new List<JourneyItem>());

            // Route stops come first, followed by the departure's stops.
            var combinedList = routeStops.Concat(scheduleStops).ToList();

            // A route or departure that changes but keeps the same Id leaves Items unchanged.
            if (currentListHash != _listHash)
            {
                this.Items.Clear();
                foreach (var item in combinedList)
                {
                    this.Items.Add(item);
                }

                InvokeScroll();

            }
            _listHash = currentListHash;

        };

    }

    partial void OnSearchStringChanged(string value)
    {
        if (!String.IsNullOrEmpty(value))
        {
            // Matching services give a pre-filter of all their ticket machine codes, split on
            // commas, so codes "A,B" and "C" become A, B, C; no match sets the sentinel NOT_FOUND,
            // and an empty search sets an empty list.
            var services = MapService.FindServices(value);
            if (services != null && services.Any())
            {
                MapService.UsersSearchPreFilter = services.SelectMany(x => x.TicketMachine.Code.Split(",")).ToList();
            }
            else
            {
                MapService.UsersSearchPreFilter = new List<string> { "NOT_FOUND" };
            }
        }
        else
        {
            MapService.UsersSearchPreFilter = new List<string>();
        }
        // Flags the vehicles so the map service updates them with the new pre-filter.
        MapService.MarkDirty("Vehicles");
    }

}
