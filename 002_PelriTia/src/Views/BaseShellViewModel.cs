/*
 * Backs the app shell. On construction it applies the region theme, loads the stored region and
 * company, registers the named Shell routes and subscribes to messenger messages for login state,
 * preference changes, config updates and app lifecycle events. OnNavigating and OnNavigated take
 * Shell navigation event arguments. They cancel or redirect a move until a company (when
 * multi-company is enabled) and a region are stored, log screen views and reset the primary action
 * menu. App start and activation run GetDMSData, which loads region and service data when an
 * identifier is configured and retries once on certain network failures.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Flurl.Http;
using PelriTia.Helpers;
using PelriTia.Models;
using static PelriTia.Models.WeakReferenceMessages;
using PelriTia.Resources;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using PelriTia.Views.Account;
using PelriTia.Views.Authentication;
using PelriTia.Views.Bookings;
using PelriTia.Views.Company;
using PelriTia.Views.FareCalculator;
using PelriTia.Views.Friends;
using PelriTia.Views.JourneyPlanner;
using PelriTia.Views.Notifications;
using PelriTia.Views.Orders;
using PelriTia.Views.Payment;
using PelriTia.Views.Registration;
using PelriTia.Views.Region;
using PelriTia.Views.Services;
using PelriTia.Views.Tickets;

namespace PelriTia.Views;

public partial class BaseShellViewModel : BaseViewModel
{
    IConnectivityService _connectivityService;
    IVisualProgressService _visualProgressService;

    [ObservableProperty]
    DateTime configDate;

    [ObservableProperty]
    RegionModel region;

    [ObservableProperty]
    MultiCompany company;

    /// <summary>
    /// These flags are computed from configuration and login state rather than stored, so nothing
    /// notifies bindings on its own; the IsLoggedInMesssage handler raises PropertyChanged for them
    /// by name.
    /// </summary>
    public bool FEATURE_GROUP_TICKETS => ConfigurationService.FEATURE_GROUP_TICKETS && authenticationService.IsLoggedIn;
    public bool FEATURE_MY_TICKETS => ConfigurationService.FEATURE_MY_TICKETS && authenticationService.IsLoggedIn;
    public bool IsLoggedIn => authenticationService.IsLoggedIn;
    public AppType AppType { get; set; }

    public IAsyncRelayCommand RefreshConfigCommand { get; }
    public IAsyncRelayCommand<string> GoToCommand { get; }
    public IAsyncRelayCommand LogOutCommand { get; }

    public BaseShellViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        _connectivityService = serviceProvider.GetRequiredService<IConnectivityService>();
        _visualProgressService = serviceProvider.GetRequiredService<IVisualProgressService>();

        // The theme is applied before Region and Company are assigned from storage.
        _styleService.SetRegionTheme();

        Region = StorageHelper.Region;
        Company = StorageHelper.GetPreference<MultiCompany>("Company");

        RefreshConfigCommand = new AsyncRelayCommand(RefreshConfigCommandAsync);
        GoToCommand = new AsyncRelayCommand<string>(GoToCommandAsync);
        // Logging out reuses the navigation service's sign-out command instead of a command built
        // here.
        LogOutCommand = navigationService.SignOutCommand;

        // Route names are what navigation compares, by last path segment, in OnNavigating and
        // OnNavigated, e.g. "Company_Choose" and "Company_Regions". The same page type is
        // registered under more than one name, so the name, not the type, tells those routes
        // apart.
        Routing.RegisterRoute("Company_Choose", typeof(ChooseCompanyPage));
        Routing.RegisterRoute("Registration_Register", typeof(RegisterUsernamePasswordPage));
        Routing.RegisterRoute("Authentication_Login", typeof(LoginUsernamePasswordPage));
        Routing.RegisterRoute("Authentication_LoginPhone", typeof(LoginPhonePage));
        Routing.RegisterRoute("Authentication_LoginCode", typeof(LoginCodePage));
        Routing.RegisterRoute("Authentication_ForgotPassword", typeof(ForgotPasswordPage));
        Routing.RegisterRoute("Authentication_ResetPassword", typeof(ResetPasswordPage));
        Routing.RegisterRoute("Account_YourDetails", typeof(YourDetailsPage));
        Routing.RegisterRoute("Account_YourDetailsReadonly", typeof(YourDetailsReadonlyPage));
        Routing.RegisterRoute("Account_DeleteAccount", typeof(DeleteAccountPage));
        Routing.RegisterRoute("Account_MarketingPreferences", typeof(MarketingPreferencesPage));
        Routing.RegisterRoute("Friends", typeof(FriendsPage));
        Routing.RegisterRoute("Company_DocumentsAndInformation_DocumentGroup", typeof(DocumentGroupPage));
        Routing.RegisterRoute("Company_Regions", typeof(RegionPage));
        Routing.RegisterRoute("Company_ServiceUpdates_Item", typeof(ServiceUpdatePage));
        Routing.RegisterRoute("Notifications", typeof(NotificationsPage));
        Routing.RegisterRoute("Notification", typeof(NotificationDetailPage));
        Routing.RegisterRoute("Subscriptions", typeof(SubscriptionsPage));
        Routing.RegisterRoute("Orders", typeof(OrdersPage));
        Routing.RegisterRoute("Order", typeof(OrderDetailPage));
        Routing.RegisterRoute("Booking", typeof(BookingPage));
        Routing.RegisterRoute("Bookings_EditBooking", typeof(EditBookingPage));
        Routing.RegisterRoute("Bookings_CreateBooking", typeof(CreateBookingPage));
        Routing.RegisterRoute("Bookings_CreateBooking_Departures", typeof(DeparturesPage));
        Routing.RegisterRoute("Bookings_CreateBooking_Departures_Return", typeof(DeparturesPage));
        Routing.RegisterRoute("Bookings_CreateBooking_CartTripAddOns", typeof(CartTripAddOnsPage));
        Routing.RegisterRoute("Bookings_CreateBooking_CartAddOns", typeof(CartAddOnsPage));
        Routing.RegisterRoute("Bookings_CreateBooking_CartPassengers", typeof(CartPassengersPage));
        Routing.RegisterRoute("Bookings_CreateBooking_CartSummary", typeof(CartSummaryPage));
        Routing.RegisterRoute("Bookings_CreateLegacyBooking", typeof(CreateBookingLegacyPage));
        Routing.RegisterRoute("Bookings_CreateLegacyBooking_Departures", typeof(DeparturesLegacyPage));
        Routing.RegisterRoute("Bookings_CreateLegacyBooking_Departures_Return", typeof(DeparturesLegacyPage));
        Routing.RegisterRoute("Bookings_CreateLegacyBooking_ChooseTickets", typeof(ChooseTicketsLegacyPage));
        Routing.RegisterRoute("Bookings_CreateLegacyBooking_ConfirmBooking", typeof(ConfirmBookingLegacyPage));
        Routing.RegisterRoute("Service", typeof(ServicePage));
        Routing.RegisterRoute("BusStopDeparturesAll", typeof(BusStopDeparturesPage));
        Routing.RegisterRoute("BusStopDepartures", typeof(BusStopDeparturesPage));
        Routing.RegisterRoute("JourneyPlanner_Results", typeof(JourneyPlannerResultsPage));
        Routing.RegisterRoute("JourneyPlanner_Results_Detail", typeof(JourneyPlannerResultsDetailPage));
        Routing.RegisterRoute("FareCalculator_Results", typeof(FareCalculatorResultsPage));
        Routing.RegisterRoute("BuyGroupTickets", typeof(BuyTicketsPage));
        Routing.RegisterRoute("TicketDetail", typeof(TicketDetailPage));
        Routing.RegisterRoute("ETicket", typeof(ETicketPage));
        Routing.RegisterRoute("MTicket", typeof(MTicketPage));
        Routing.RegisterRoute("Pay", typeof(EmbeddedPaymentPage));
        Routing.RegisterRoute("Cart", typeof(CartPage));
        Routing.RegisterRoute("Checkout", typeof(CheckoutPage));

        // On login, the notification token is fetched and broadcast as a
        // FirebaseNotificationToken. A failure goes to HandleException and does not stop the
        // property notifications below. On logout only the notifications run.
        WeakReferenceMessenger.Default.Register<BaseShellViewModel, IsLoggedInMesssage>(this, async (r, m) =>
        {
            if (m.Value)
            {
                try
                {
                    string token = await _notificationService.GetToken();
                    WeakReferenceMessenger.Default.Send(new FirebaseNotificationToken(token));
                }
                catch (Exception e)
                {
                    await HandleException(e, "GetToken in BaseShellViewModel", "");
                }
            }
            OnPropertyChanged(nameof(IsLoggedIn));
            OnPropertyChanged(nameof(FEATURE_GROUP_TICKETS));
            OnPropertyChanged(nameof(FEATURE_MY_TICKETS));
        });

        // Stored preference changes arrive here. The generated Region and Company setters raise
        // PropertyChanged for the new values.
        WeakReferenceMessenger.Default.Register<BaseShellViewModel, PreferenceChange<RegionModel>>(this, (r, m) => r.Region = m.Value);
        WeakReferenceMessenger.Default.Register<BaseShellViewModel, PreferenceChange<MultiCompany>>(this, (r, m) => r.Company = m.Value);

        WeakReferenceMessenger.Default.Register<ConfigUpdated>(this, async (r, m) =>
        {
            // Settings are reloaded before ConfigDate is read. A missing stored date becomes
            // DateTime.MinValue.
            ConfigurationService.RefreshSettings();
            ConfigDate = StorageHelper.GetDateTimePreference("ConfigLastUpdated") ?? DateTime.MinValue;
        });

        WeakReferenceMessenger.Default.Register<LifecycleOnStartMessage>(this, async (r, m) =>
        {
            // Started without awaiting. GetDMSData catches its own exceptions, so a failure does
            // not escape this handler.
            _ = GetDMSData();
        });

        WeakReferenceMessenger.Default.Register<LifecycleActivatedMessage>(this, async (r, m) =>
        {
            _ = GetDMSData();
        });
    }

    void ResetPrimaryActionMenu() => navigationService.PrimaryActionMenu.Clear();

    async Task GoToCommandAsync(string arg)
    {
        // The flyout is closed before navigation starts so the menu is not left open over the
        // destination.
        INavigationService.CurrentShell.FlyoutIsPresented = false;
        await navigationService.GoToAsync(arg);
    }

    async Task RefreshConfigCommandAsync()
    {
        // The snackbar's Show is awaited before the fetch begins, so the notice appears first.
        await Snackbar.Make("Refreshing config", null, "OK", TimeSpan.FromSeconds(2), StyleService.SnackbarWarning()).Show();
        await ConfigurationService.FetchConfigAsync();
    }

    internal override async Task OnAppearing()
    {
        // The stored config date is read on a worker task. A missing value becomes
        // DateTime.MinValue, as in the ConfigUpdated handler.
        Task.Run(() => ConfigDate = StorageHelper.GetDateTimePreference("ConfigLastUpdated") ?? DateTime.MinValue);
    }

    internal async Task OnNavigated(ShellNavigatedEventArgs args)
    {
        // Only the last path segment is kept, e.g. "//Home/Orders" gives "Orders". That segment is
        // logged as the screen name.
        string location = args.Current.Location.OriginalString?.Split("/")?.LastOrDefault();
        string previous = args.Previous?.Location.OriginalString?.Split("/")?.LastOrDefault();

        analyticsService.Log(location, "screen_view", "screen_name");

        // The connectivity check is started and not awaited, so navigation handling does not wait
        // on the network.
        _ = _connectivityService.HasInternetAsync();
        _visualProgressService.AreWeCelebrating();

        // After a move has completed, this sends the user to company selection if multi-company is
        // on and no company is stored. The check on location stops it redirecting from the
        // selection page itself.
        if (ConfigurationService.FEATURE_MULTI_COMPANY && StorageHelper.GetPreference<MultiCompany>("Company") == null && !location.EndsWith("Company_Choose"))
        {
            await navigationService.GoToAsync("Company_Choose");
        }
    }

    internal override Task OnDisappearing()
    {
        return NotImplmented();
    }

    internal async Task OnNavigating(ShellNavigatingEventArgs args)
    {
        // With no current location there is nothing to compare, so the navigation goes ahead
        // unchanged.
        if (args.Current == null) return;

        string location = args.Current.Location.OriginalString?.Split("/")?.LastOrDefault();
        string target = args.Target.Location.OriginalString?.Split("/")?.LastOrDefault();

        // A move whose last segment equals the current one, e.g. "Orders" to "Orders", is
        // cancelled so the same page is not opened twice.
        if (location == target)
        {
            args.Cancel();
            return;
        }

        // This is the company gate. Moves to or from Company_Choose are let through, otherwise
        // every navigation would be redirected again. A short delay separates the cancelled
        // navigation from the new one.
        if (ConfigurationService.FEATURE_MULTI_COMPANY && StorageHelper.GetPreference<MultiCompany>("Company") == null && !target.EndsWith("Company_Choose") && !location.EndsWith("Company_Choose"))
        {
            args.Cancel();
            await Task.Delay(10);
            await navigationService.GoToAsync("Company_Choose");
        }
        else if (StorageHelper.Region == null && !target.EndsWith("..") && !target.EndsWith("Company_Regions") && !location.EndsWith("Company_Regions") && !target.EndsWith("Company_Choose") && !location.EndsWith("Company_Choose"))
        {
            // This is the region gate, reached only when the company gate did not apply. Back
            // moves (".."), moves to or from the region page, and moves to or from company
            // selection go ahead; anything else is cancelled and redirected to Company_Regions.
            args.Cancel();
            await Task.Delay(10);
            await navigationService.GoToAsync("Company_Regions");
        }
        else
        {
            // Navigations with an Unknown source keep the current primary action menu. Others
            // clear it on the main thread. The source is recorded only for navigations that passed
            // both gates.
            if (args.Source != ShellNavigationSource.Unknown)
            {
                MainThread.BeginInvokeOnMainThread(() => ResetPrimaryActionMenu());
            }
            navigationService.LastNavigationSource = args.Source;
        }
    }

    /// <summary>
    /// Loads regions and then initialises the data-management data. Errors are caught here, since
    /// callers start this without awaiting it.
    /// </summary>
    async Task GetDMSData()
    {
        try
        {
            // Without a configured identifier, nothing is requested.
            if (String.IsNullOrEmpty(ConfigurationService.GetString("identifier"))) return;
            await dataManagementService.GetRegionsAsync();
            dataManagementService.InitDMSData();
        }
        catch (Exception ex)
        {
            // Only a FlurlHttpException wrapped as the inner exception, with "Socket closed" in
            // its message or a TaskCanceledException inside it, is retried. After 100 ms just
            // InitDMSData runs again; GetRegionsAsync is not repeated. A second failure, like any
            // other exception, is reported with the CannotGetServices message.
            if (ex.InnerException is FlurlHttpException fe && (fe.Message.Contains("Socket closed") || fe.InnerException is TaskCanceledException))
            {
                // try again...
                try
                {
                    await Task.Delay(100);
                    dataManagementService.InitDMSData();
                }
                catch (Exception ex2)
                {
                    await HandleException(ex2, ErrorResources.CannotGetServices, "");
                }
            }
            else
            {
                await HandleException(ex, ErrorResources.CannotGetServices, "");
            }
        }
    }
}
