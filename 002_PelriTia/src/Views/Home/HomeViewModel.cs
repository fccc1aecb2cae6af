using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Maps;
using PelriTia.Helpers;
using PelriTia.Models;
using static PelriTia.Models.WeakReferenceMessages;
using PelriTia.Services;
using PelriTia.Views.Bookings;

namespace PelriTia.Views.Home;
public partial class HomeViewModel : BaseViewModel
{
	private IBookingService _bookingService;
	private IPermisssionsService _permisssionsService;
	private ILocationService _locationService;
	private IFavouritesService _favouritesService;

	[ObservableProperty]
	private RegionModel region;

	[ObservableProperty]
	public List<BookingViewModelBase> bookingItems;

	// A partial property, so HomePage's typed bindings (NewsFeed?.Link) can see its type.
	[ObservableProperty]
	public partial FeedConfigurationModel<NewsItemModel> NewsFeed { get; set; }

	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(ShowMap))]
	[NotifyPropertyChangedFor(nameof(ShowMapPermission))]
	private bool hasEnabledUserLocationPermission;

	public IAsyncRelayCommand TestButtonCommand { get; }
	public IAsyncRelayCommand WhereToCommand { get; }
	public IAsyncRelayCommand MyBookingsCommand { get; }
	public IAsyncRelayCommand<int> SelectedBookingCommand { get; }
	public IAsyncRelayCommand<PaymentOrderDetailTripViewModel> ActivatedTicketTapped_Command { get; }
	public IAsyncRelayCommand RequestLocationPermissionCommand { get; }
	public IAsyncRelayCommand<string> GoToCommand { get; }
	public IAsyncRelayCommand<string> GoToUrlCommand { get; }

	public bool ShowMap => ConfigurationService.FEATURE_HOME_MAP && HasEnabledUserLocationPermission;
	public bool ShowMapPermission => ConfigurationService.FEATURE_HOME_MAP && !HasEnabledUserLocationPermission;
	public IMapService MapService { get; }

	[ObservableProperty]
	List<RichServiceItem> favouriteServiceItems = new List<RichServiceItem>();
	[ObservableProperty]
	List<RichStopItem> favouriteStopItems = new List<RichStopItem>();
	[ObservableProperty]
	List<PaymentOrderDetailTripViewModel> activeTickets = new List<PaymentOrderDetailTripViewModel>();

	[ObservableProperty]
	string userImage = "avatar";

	public HomeViewModel(IServiceProvider serviceProvider, IMapService mapService, IPermisssionsService permisssionsService, ILocationService locationService, IBookingService bookingService, IFavouritesService favouritesService) : base(serviceProvider)
	{
		_bookingService = bookingService;
		_permisssionsService = permisssionsService;
		_locationService = locationService;
		_favouritesService = favouritesService;
		WhereToCommand = new AsyncRelayCommand(WhereToCommandAsync);
		MyBookingsCommand = new AsyncRelayCommand(MyBookingsCommandAsync);
		SelectedBookingCommand = new AsyncRelayCommand<int>(SelectedBookingCommandAsync);
		ActivatedTicketTapped_Command = new AsyncRelayCommand<PaymentOrderDetailTripViewModel>(ActivatedTicketTapped_CommandAsync);
		RequestLocationPermissionCommand = new AsyncRelayCommand(RequestLocationPermissionCommandAsync);
		TestButtonCommand = new AsyncRelayCommand(TestButtonCommandAsync);
		GoToCommand = new AsyncRelayCommand<string>(GoToCommandAsync);
		GoToUrlCommand = new AsyncRelayCommand<string>(GoToUrlCommandAsync);

		Region = StorageHelper.Region;

		if (ConfigurationService.FEATURE_HOME_MAP)
		{
			MapService = mapService;
		}
	}

	async Task RequestLocationPermissionCommandAsync()
	{
		try
		{
			var status = await _permisssionsService.CheckAndRequestPermissionAsync(new Permissions.LocationWhenInUse());
			if (status != PermissionStatus.Granted)
			{
				throw new Exception("Please enable the location permission in your device settings for this app.");
			}
			SetUserLocationPermissionStatus();
		}
		catch (Exception e)
		{
			await HandleException(e);
		}
	}

	public bool HasTestButton
	{
		get
		{
			// testing only in debug
#if DEBUG
			return true;
#else
			return false;
#endif
		}
	}

	async Task TestButtonCommandAsync()
	{
		StorageHelper.Region = null;
	}

	void MapService_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		var service = (MapService)sender;

		if (e.PropertyName == nameof(MapService.CurrentVehicle) && MapService.CurrentVehicle != null)
		{
			MainThread.BeginInvokeOnMainThread(async () =>
			{
				await navigationService.GoToAsync("Service", new Dictionary<string, object>
				{
					{ "VehicleRef", MapService.CurrentVehicle.Vehicle.Ref }
				});
			});
		}

		if (e.PropertyName == nameof(MapService.SelectedAtcocode) && MapService.SelectedAtcocode != null)
		{
			MainThread.BeginInvokeOnMainThread(async () =>
			{
				await navigationService.GoToAsync("BusStopDeparturesAll", new Dictionary<string, object>
				{
				{ "AtcoCode", MapService.SelectedAtcocode }
				});
			});
		}

		if (e.PropertyName == nameof(MapService.VisibleRegion))
		{
			if (service.VisibleRegion.Radius.Kilometers <= Distance.FromKilometers(2).Kilometers)
			{
				service?.ShowNearbyStops();
			}
			else
			{
				service?.HideNearbyStops();
			}
		}
	}

	async Task MyBookingsCommandAsync()
	{
		await navigationService.GoToAsync("///Bookings_MyBookings");
	}

	async Task SelectedBookingCommandAsync(int arg)
	{
		await navigationService.GoToAsync("Booking", new Dictionary<string, object>
		{
			{ "Id", arg }
		});
	}

	async Task GoToCommandAsync(string? arg)
	{
		await navigationService.GoToAsync(arg);
	}

	async Task GoToUrlCommandAsync(string? arg)
	{
		await navigationService.GoToUrl(arg, BrowserLaunchMode.SystemPreferred);
	}

	async Task WhereToCommandAsync()
	{
		await navigationService.GoToAsync("///Bookings_MyBookings/Bookings_CreateBooking",
			new Dictionary<string, object>
			{
				{ "open", "OriginPopup"}
			});
	}

	async Task ActivatedTicketTapped_CommandAsync(PaymentOrderDetailTripViewModel trip)
	{
		await navigationService.GoToAsync("MTicket", new Dictionary<string, object>
		{
			{ "Id", trip.TicketId },
			{ "TripId", trip.TripId },
		});
	}

	internal override async Task OnAppearing()
	{
		// run the rest on a background thread, so we don't slow down opening the home page
		// the part that needs the ui thread wraps itself in 'MainThread.BeginInvokeOnMainThread'
		Task.Run(() =>
		{
			Region = StorageHelper.Region;

			SetUserLocationPermissionStatus();
			GetBookings();
			GetNews();
			GetFavourites();
			GetTickets();

			navigationService.SetActionMenuItems(
				DynamicMenuKey.MyBookings,
				DynamicMenuKey.RedeemBooking,
				DynamicMenuKey.BuyTickets,
				DynamicMenuKey.ServiceUpdates,
				DynamicMenuKey.ContactUs
				);

			var user = authenticationService.User;
			if (user != null)
			{
				UserImage = !String.IsNullOrEmpty(user.Image)
					? ImageHelper.WebImage(user.Image)
					: "avatar"
					;
			}
			else
			{
				UserImage = "avatar";
			}

			// start tracking vehicles
			if (MapService is MapService service)
			{
				service.StartVehicleTracking();

				service.PropertyChanged += MapService_PropertyChanged;
			}
		});
	}

	void SetUserLocationPermissionStatus()
	{
		Task.Run(async () =>
		{
			var userLocationPermission = new Permissions.LocationWhenInUse();
			var userLocationCurrentPermissionStatus = await userLocationPermission.CheckStatusAsync();
			HasEnabledUserLocationPermission = userLocationCurrentPermissionStatus == PermissionStatus.Granted;

			// also we want to preload the map service, if we have it to get ready to display
			var location = await _locationService.GetLastLocationAsync();
			if (location != null && MapService != null)
			{
				// Simulate a change so that the map service
				// instantly calculates the visibleRegion
				Task.Yield();
				MapService.EnforceRegion = MapSpan.FromCenterAndRadius(location, Distance.FromKilometers(0.1));
			}
		});
	}

	async Task GetTickets()
	{
		try
		{
			if (ConfigurationService.DISABLE_HOME_MY_TICKETS) return;

			var response = await dataManagementService.GetMyTickets(false);
			if (response.Data?.Objects != null)
			{
				ActiveTickets = response.Data.Objects
					.Select(MyTicketItemViewModel.Convert)
					.Where(x => x.IsActive || x.IsPurchased)
					.SelectMany(x => x.Trips.Where(t => t.IsActive))
					.ToList()
					;
			}
		}
		catch (Exception)
		{
		}
	}

	async Task GetFavourites()
	{
		if (dataManagementService.QueryServices != null && dataManagementService.QueryServices.HasData())
		{
			SetFavStops();
			dataManagementService.UpdateRichServiceItems();
		}

		if (!WeakReferenceMessenger.Default.IsRegistered<RichServicesUpdatedMessage>(this))
		{
			WeakReferenceMessenger.Default.Register<HomeViewModel, RichServicesUpdatedMessage>(this, (r, m) =>
			{
				FavouriteServiceItems = dataManagementService.RichServices.Where(x => x.IsFavourite).ToList();
			});
		}

		if (!WeakReferenceMessenger.Default.IsRegistered<DMSDataUpdatedMessage>(this))
		{
			WeakReferenceMessenger.Default.Register<HomeViewModel, DMSDataUpdatedMessage>(this, (r, m) =>
			{
				dataManagementService.UpdateRichServiceItems();
				SetFavStops();
			});
		}
	}

	private void SetFavStops()
	{
		FavouriteStopItems = _favouritesService.Stops()
			.Select(x => new RichStopItem(_serviceProvider, dataManagementService.QueryServices.GetStop(x)))
			.ToList();
	}

	async Task GetBookings()
	{
		MainThread.BeginInvokeOnMainThread(async () =>
		{
			if (!ConfigurationService.FEATURE_BOOKINGS) return;
			if (ConfigurationService.DISABLE_HOME_MY_BOOKINGS) return;

			try
			{
				await _bookingService.GetAndSetConfig();

				var bookings = await dataManagementService.GetBookingsAsync(DateTime.Now.Date, DateTime.Now.Date.AddMonths(1), false);
				BookingItems = bookings != null
					? bookings.Where(x => x.Dropoff.Time > DateTime.Now.AddHours(-1) && x.Status == BookingStatus.Confirmed)
						  .Select(x => BookingViewModelBase.Convert(x))
						  .ToList()
					: null;
			}
			catch (Exception)
			{
			}
		});
	}

	async Task GetNews()
	{
		if (!ConfigurationService.FEATURE_NEWS || ConfigurationService.DISABLE_HOME_NEWS) return;

		try
		{
			IsRefreshing = true;
			NewsFeed = await dataManagementService.GetNewsUpdatesAsync();
		}
		catch (Exception ex)
		{
			crashService.RecordException(ex);
			HandleException(ex, "", Resources.StringResources.ErrorResources.Error);
		}
		finally
		{
			IsRefreshing = false;
		}
	}
	internal override async Task OnDisappearing()
	{
		if (MapService is MapService service)
		{
			service.StopVehicleTracking();

			service.PropertyChanged -= MapService_PropertyChanged;
		}

		WeakReferenceMessenger.Default.Unregister<RichServicesUpdatedMessage>(this);
		WeakReferenceMessenger.Default.Unregister<DMSDataUpdatedMessage>(this);
	}
}
