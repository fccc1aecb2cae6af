using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MibeNo;
using PelriTia.Helpers;
using PelriTia.Models;
using PelriTia.Services;

namespace PelriTia.Views.Services;

/// <summary>
/// The next departures from one stop: every service's, or one service's in one direction when
/// opened from a service's stop list. The list reloads each time the countdown runs out.
/// </summary>
public partial class BusStopDeparturesViewModel : BaseViewModel, IQueryAttributable
{
    private static readonly TimeSpan RefreshInterval = TimeSpan.FromSeconds(30);

    private readonly IAPIService _apiService;
    private string AtcoCode;
    private Direction? Direction;
    private bool IsShown;

    [ObservableProperty]
    private RichStopItem busStop;

    [ObservableProperty]
    private ServiceItem service;

    [ObservableProperty]
    private List<BusStopDepartureItemModel> items;

    [ObservableProperty]
    private bool isBankHoliday;

    [ObservableProperty]
    private bool is3rdPartySource;

    /// <summary>
    /// Set while the list shown is older than the last load tried; LastRefreshed says how old.
    /// </summary>
    [ObservableProperty]
    private bool needsFrefreshing;

    [ObservableProperty]
    private DateTime lastRefreshed;

    public CountdownViewModel Countdown { get; } = new("");
    public IMapService MapService { get; }

    public IAsyncRelayCommand GetCommand { get; }
    public IAsyncRelayCommand AllDeparturesForStopCommand { get; }
    public IAsyncRelayCommand<BusStopDepartureItemModel> SelectedDepartureCommand { get; }

    public BusStopDeparturesViewModel(IServiceProvider serviceProvider, IAPIService apiService, IMapService mapService) : base(serviceProvider)
    {
        _apiService = apiService;
        MapService = mapService;
        GetCommand = new AsyncRelayCommand(GetCommandAsync);
        AllDeparturesForStopCommand = new AsyncRelayCommand(AllDeparturesForStopCommandAsync);
        SelectedDepartureCommand = new AsyncRelayCommand<BusStopDepartureItemModel>(SelectedDepartureCommandAsync);
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        AtcoCode = query.GetValue<string>("AtcoCode");
        Direction = query.GetValue<Direction?>("Direction");
        var tmc = query.GetValue<List<string>>("TMC");

        var data = dataManagementService.QueryServices;
        if (data?.HasData() == true)
        {
            // No ticket machine codes (all departures) leaves Service unset.
            Service = tmc?.Count > 0 ? data.GetService(tmc) : null;
            BusStop = data.GetStop(AtcoCode) is { } stop ? new RichStopItem(_serviceProvider, stop) : null;
        }
    }

    public async Task GetCommandAsync()
    {
        if (IsBusy || AtcoCode == null)
            return;
        try
        {
            IsBusy = true;
            var response = await _apiService.GetDeparturesAsync(AtcoCode);
            IEnumerable<BusStopDepartureItemModel> departures = response.Items ?? [];
            if (Service is { } service)
            {
                departures = departures.Where(x => x.LineId == service.LineId.ToString());
            }
            if (Direction is { } direction)
            {
                departures = departures.Where(x => x.Direction == (int)direction);
            }
            Items = departures.ToList();
            IsBankHoliday = response.IsBankHoliday == true;
            Is3rdPartySource = response.Source == FeedSource.VixStopMonitoringFeed;
            LastRefreshed = DateTime.Now;
            NeedsFrefreshing = false;
        }
        catch (Exception ex)
        {
            // The last list stays, marked as stale, rather than a popup every refresh.
            NeedsFrefreshing = true;
            await HandleException(ex, showMessage: false);
        }
        finally
        {
            IsBusy = false;
            IsRefreshing = false;
            // A load that ends after the page has gone starts no new countdown.
            if (IsShown)
                Countdown.SetExpiry(DateTime.Now.Add(RefreshInterval), GetCommandAsync);
        }
    }

    private async Task AllDeparturesForStopCommandAsync()
    {
        await navigationService.GoToAsync("BusStopDeparturesAll", new Dictionary<string, object>
        {
            { "AtcoCode", AtcoCode }
        });
    }

    private async Task SelectedDepartureCommandAsync(BusStopDepartureItemModel departure)
    {
        if (departure is null)
            return;
        await MapService.TryGetTripFromDeparture(departure);
        // The service page keeps the trip chosen here instead of resetting the map.
        await navigationService.GoToAsync("Service", new Dictionary<string, object>
        {
            { "AndReset", false }
        });
    }

    internal override async Task OnAppearing()
    {
        IsShown = true;
        MapService.StartVehicleTracking();
        _ = GetCommandAsync();
    }

    internal override async Task OnDisappearing()
    {
        IsShown = false;
        MapService.StopVehicleTracking();
        Countdown.Reset();
    }
}
