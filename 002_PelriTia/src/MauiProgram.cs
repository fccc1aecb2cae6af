using CommunityToolkit.Maui;
using CommunityToolkit.Mvvm.Messaging;
using Firebase;
using Flurl.Http.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.LifecycleEvents;
using PelriTia.Controls;
using PelriTia.Handlers;
using static PelriTia.Models.WeakReferenceMessages;
using PelriTia.Platforms.Android;
using PelriTia.Services;
using PelriTia.Views;
using PelriTia.Views.Account;
using PelriTia.Views.Authentication;
using PelriTia.Views.Bookings;
using PelriTia.Views.Company;
using PelriTia.Views.FareCalculator;
using PelriTia.Views.Friends;
using PelriTia.Views.Home;
using PelriTia.Views.JourneyPlanner;
using PelriTia.Views.Menu;
using PelriTia.Views.Messaging;
using PelriTia.Views.Notifications;
using PelriTia.Views.Orders;
using PelriTia.Views.Payment;
using PelriTia.Views.Region;
using PelriTia.Views.Registration;
using PelriTia.Views.Rating;
using PelriTia.Views.Services;
using PelriTia.Views.Tickets;
using PelriTia.Views._Controls;
using SkiaSharp.Views.Maui.Controls.Hosting;

namespace PelriTia
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder.UseMauiApp<PelriTiaApp>();
            ConfigurePassengerAppBuilder(builder);
            builder.Services.AddSingleton<NSAppShell>();
            return builder.Build();
        }

        public static MauiAppBuilder ConfigurePassengerAppBuilder(MauiAppBuilder appBuilder)
        {
            //.NET MAUI Community Toolkit
            appBuilder.UseMauiCommunityToolkit(options =>
            {
                options.SetShouldSuppressExceptionsInConverters(true);
                options.SetShouldSuppressExceptionsInBehaviors(true);
                options.SetShouldSuppressExceptionsInAnimations(true);

                var defaultPopupSettings = new DefaultPopupSettings
                {
                    Margin = new Thickness(20),
                    Padding = new Thickness(0),
                    BackgroundColor = Colors.Transparent
                };

                options.SetPopupDefaults(defaultPopupSettings);
            });

            //Load remote config
            Stream stream = FileSystem.OpenAppPackageFileAsync("remote_config_defaults.json").GetAwaiter().GetResult();
            appBuilder.Configuration.AddJsonStream(stream);

            appBuilder
                .UseMauiMaps()
                .UseSkiaSharp()
                .ConfigureFonts(fonts =>
                {
                    fonts.AddFont("FontAwesome5Brands.otf", "FontAwesomeBrands");
                    fonts.AddFont("FontAwesome5Solid.otf", "FontAwesomeSolid");
                    fonts.AddFont("FontAwesome5Regular.otf", "FontAwesomeRegular");
                    fonts.AddFont("Roboto-Light.ttf", "FontDefaultLight");
                    fonts.AddFont("Roboto-Regular.ttf", "FontDefaultRegular");
                    fonts.AddFont("Roboto-Medium.ttf", "FontDefaultMedium");
                    fonts.AddFont("Roboto-Bold.ttf", "FontDefaultBold");

                    // Force the platform standard bold font to work
                    fonts.AddFont("Roboto-Bold.ttf", "FontForceStandardBold");
                })
                .ConfigureEssentials(essentials =>
                {
                    essentials
                        .UseVersionTracking();
                })
                .ConfigureMauiHandlers(handlers =>
                {
                    //ExtendedMap
                    handlers.AddHandler(typeof(ExtendedMap), typeof(ExtendedMapHandler));
                    //PreventScreenshotImage
                    handlers.AddHandler(typeof(PreventScreenshotImage), typeof(PreventScreenshotImageHandler));
                    //BlurBorder
                    handlers.AddHandler(typeof(BlurBorder), typeof(BlurBorderHandler));
                    //Handler Overrides
                    HandlerOverrides();
                })
                .RegisterAppServices()
                .RegisterViews()
                .RegisterViewModels()
                .RegisterFirebase()
                .RegisterLifeCycleEvents();

            return appBuilder;
        }

        public static MauiAppBuilder RegisterAppServices(this MauiAppBuilder serviceBuilder)
        {
            serviceBuilder.Services.AddMemoryCache();
            serviceBuilder.Services.AddSingleton<INavigationService, NavigationService>();
            serviceBuilder.Services.AddSingleton<IFirebaseAnalyticsService, FirebaseAnalyticsService>();
            serviceBuilder.Services.AddSingleton<IFirebaseCrashlyticsService, FirebaseCrashlyticsService>();
            serviceBuilder.Services.AddSingleton<IFirebaseConfigService, FirebaseConfigService>();
            serviceBuilder.Services.AddSingleton<ILocationService, LocationService>();
            serviceBuilder.Services.AddSingleton<IMapService, MapService>();
            serviceBuilder.Services.AddSingleton<IPermisssionsService, PermisssionsService>();
            serviceBuilder.Services.AddSingleton<IAPIService, APIService>();
            serviceBuilder.Services.AddSingleton<ICache, Cache>();
            serviceBuilder.Services.AddSingleton<IDataManagementService, DataManagementService>();
            serviceBuilder.Services.AddSingleton<IAuthenticationService, AuthenticationServiceShared>();
            serviceBuilder.Services.AddSingleton<IVisualProgressService, VisualProgressService>();
            serviceBuilder.Services.AddSingleton<INotificationService, NotificationService>();
            serviceBuilder.Services.AddSingleton<IBHAnalyticsShared, BHAnalyticsShared>();
            serviceBuilder.Services.AddSingleton<IStyleService, StyleService>();
            serviceBuilder.Services.AddSingleton<INativeStyleService, NativeStyleService>();
            serviceBuilder.Services.AddSingleton<IConnectivityService, ConnectivityService>();
            serviceBuilder.Services.AddSingleton<INFCService, NFCService>();
            serviceBuilder.Services.AddSingleton<IFareCalculatorService, FareCalculatorService>();
            serviceBuilder.Services.AddSingleton<IBookingService, BookingService>();
            serviceBuilder.Services.AddSingleton<IJourneyPlannerService,JourneyPlannerService>();
            serviceBuilder.Services.AddSingleton<IFavouritesService, FavouritesService>();
            serviceBuilder.Services.AddSingleton<TokenHandler>();
            serviceBuilder.Services.AddSingleton<IFlurlClientCache>(sp => new FlurlClientCache());
            return serviceBuilder;
        }

        public static MauiAppBuilder RegisterViewModels(this MauiAppBuilder viewModelBuilder)
        {
            viewModelBuilder.Services.AddTransientPopup<ErrorPopup, ErrorMessagingViewModel>();
            viewModelBuilder.Services.AddTransientPopup<GenericMessagePopup, GenericMessagingViewModel>();
            viewModelBuilder.Services.AddTransientPopup<ConfirmMessagePopup, ConfirmMessagingViewModel>();
            viewModelBuilder.Services.AddTransientPopup<ImageDetailMessagePopup, ImageDetailMessagingViewModel>();
            viewModelBuilder.Services.AddTransientPopup<UploadPhotoPopup, UploadPhotoViewModel>();
            viewModelBuilder.Services.AddTransientPopup<PickerPopup, PickerPopupViewModel>();
            viewModelBuilder.Services.AddTransientPopup<BookingPassengersPopup, BookingPassengersPopupViewModel>();
            viewModelBuilder.Services.AddTransientPopup<Views.Services.VehiclePage, VehicleViewModel>();
            viewModelBuilder.Services.AddTransientPopup<TicketActivationPopup, TicketActivationViewModel>();
            viewModelBuilder.Services.AddTransientPopup<AddFriendPopup, AddFriendViewModel>();
            viewModelBuilder.Services.AddTransientPopup<RateBookingPopup, RatingViewModel>();
            viewModelBuilder.Services.AddTransientPopup<EnsureProfilePopup, EnsureProfileViewModel>();
            viewModelBuilder.Services.AddTransientPopup<GoogleAutoCompletePopup, GoogleAutocompleteViewModel>();




            viewModelBuilder.Services.AddTransient<BaseShellViewModel>();
            viewModelBuilder.Services.AddTransient<MenuViewModel>();
            viewModelBuilder.Services.AddTransient<HomeViewModel>();
            viewModelBuilder.Services.AddTransient<RegistrationViewModel>();
            viewModelBuilder.Services.AddTransient<AuthenticationViewModel>();
            viewModelBuilder.Services.AddTransient<LoginViewModel>();
            viewModelBuilder.Services.AddTransient<ForgotPasswordViewModel>();
            viewModelBuilder.Services.AddTransient<ResetPasswordViewModel>();
            viewModelBuilder.Services.AddTransient<AccountViewModel>();
            viewModelBuilder.Services.AddTransient<DeleteAccountViewModel>();
            viewModelBuilder.Services.AddTransient<MarketingPreferencesViewModel>();
            viewModelBuilder.Services.AddTransient<FriendsViewModel>();
            viewModelBuilder.Services.AddTransient<DocumentAndInformationViewModel>();
            viewModelBuilder.Services.AddTransient<DocumentGroupViewModel>();
            viewModelBuilder.Services.AddTransient<CompanyViewModel>();
            viewModelBuilder.Services.AddTransient<HelpViewModel>();
            viewModelBuilder.Services.AddTransient<ServiceUpdatesViewModel>();
            viewModelBuilder.Services.AddTransient<ServiceUpdateViewModel>();
            viewModelBuilder.Services.AddTransient<RegionViewModel>();
            viewModelBuilder.Services.AddTransient<ChooseCompanyViewModel>();
            viewModelBuilder.Services.AddTransient<NotificationsViewModel>();
            viewModelBuilder.Services.AddTransient<NotificationViewModel>();
            viewModelBuilder.Services.AddTransient<SubscriptionsViewModel>();
            viewModelBuilder.Services.AddTransient<OrdersViewModel>();
            viewModelBuilder.Services.AddTransient<OrderDetailsViewModel>();
            viewModelBuilder.Services.AddTransient<MyBookingsViewModel>();
            viewModelBuilder.Services.AddTransient<BookingViewModel>();
            viewModelBuilder.Services.AddTransient<EditBookingViewModel>();
            viewModelBuilder.Services.AddTransient<CreateBookingViewModel>();
            viewModelBuilder.Services.AddTransient<DeparturesViewModel>();
            viewModelBuilder.Services.AddTransient<CartTripAddOnsViewModel>();
            viewModelBuilder.Services.AddTransient<CartAddOnsViewModel>();
            viewModelBuilder.Services.AddTransient<CartPassengersViewModel>();
            viewModelBuilder.Services.AddTransient<CartSummaryViewModel>();

            viewModelBuilder.Services.AddTransient<CreateBookingLegacyViewModel>();
            viewModelBuilder.Services.AddTransient<DeparturesLegacyViewModel>();
            viewModelBuilder.Services.AddTransient<ChooseTicketsLegacyViewModel>();
            viewModelBuilder.Services.AddTransient<ConfirmBookingLegacyViewModel>();
            viewModelBuilder.Services.AddTransient<ServicesViewModel>();
            viewModelBuilder.Services.AddTransient<ServiceViewModel>();
            viewModelBuilder.Services.AddTransient<BusStopDeparturesViewModel>();
            viewModelBuilder.Services.AddTransient<JourneyPlannerViewModel>();
            viewModelBuilder.Services.AddTransient<JourneyPlannerResultsViewModel>();
            viewModelBuilder.Services.AddTransient<JourneyPlannerResultsDetailViewModel>();
            viewModelBuilder.Services.AddTransient<FareCalculatorViewModel>();
            viewModelBuilder.Services.AddTransient<FareCalculatorResultsViewModel>();
            viewModelBuilder.Services.AddTransient<GroupTicketsViewModel>();
            viewModelBuilder.Services.AddTransient<BuyTicketsViewModel>();
            viewModelBuilder.Services.AddTransient<TicketDetailViewModel>();
            viewModelBuilder.Services.AddTransient<MyTicketsViewModel>();
            viewModelBuilder.Services.AddTransient<MTicketViewModel>();
            viewModelBuilder.Services.AddTransient<ETicketViewModel>();
            viewModelBuilder.Services.AddTransient<EmbeddedPaymentViewModel>();
            viewModelBuilder.Services.AddTransient<CartViewModel>();
            viewModelBuilder.Services.AddTransient<CheckoutViewModel>();

            return viewModelBuilder;
        }

        public static MauiAppBuilder RegisterViews(this MauiAppBuilder viewBuilder)
        {
            viewBuilder.Services.AddTransient<MainMenuPage>();
            viewBuilder.Services.AddTransient<HomePage>();
            viewBuilder.Services.AddTransient<BH_HomePage>();
            viewBuilder.Services.AddTransient<RegisterUsernamePasswordPage>();
            viewBuilder.Services.AddTransient<LoginUsernamePasswordPage>();
            viewBuilder.Services.AddTransient<LoginPhonePage>();
            viewBuilder.Services.AddTransient<LoginCodePage>();
            viewBuilder.Services.AddTransient<ForgotPasswordPage>();
            viewBuilder.Services.AddTransient<ResetPasswordPage>();
            viewBuilder.Services.AddTransient<YourDetailsPage>();
            viewBuilder.Services.AddTransient<YourDetailsReadonlyPage>();
            viewBuilder.Services.AddTransient<DeleteAccountPage>();
            viewBuilder.Services.AddTransient<MarketingPreferencesPage>();
            viewBuilder.Services.AddTransient<FriendsPage>();
            viewBuilder.Services.AddTransient<DocumentsAndInformationPage>();
            viewBuilder.Services.AddTransient<DocumentGroupPage>();
            viewBuilder.Services.AddTransient<RegionPage>();
            viewBuilder.Services.AddTransient<ChooseCompanyPage>();
            viewBuilder.Services.AddTransient<ContactPage>();
            viewBuilder.Services.AddTransient<HelpPage>();
            viewBuilder.Services.AddTransient<ServiceUpdatesPage>();
            viewBuilder.Services.AddTransient<ServiceUpdatePage>();
            viewBuilder.Services.AddTransient<NotificationsPage>();
            viewBuilder.Services.AddTransient<NotificationDetailPage>();
            viewBuilder.Services.AddTransient<SubscriptionsPage>();
            viewBuilder.Services.AddTransient<OrdersPage>();
            viewBuilder.Services.AddTransient<OrderDetailPage>();
            viewBuilder.Services.AddTransient<MyBookingsPage>();
            viewBuilder.Services.AddTransient<BookingPage>();
            viewBuilder.Services.AddTransient<EditBookingPage>();
            viewBuilder.Services.AddTransient<CreateBookingPage>();
            viewBuilder.Services.AddTransient<DeparturesPage>();
            viewBuilder.Services.AddTransient<CartTripAddOnsPage>();
            viewBuilder.Services.AddTransient<CartAddOnsPage>();
            viewBuilder.Services.AddTransient<CartPassengersPage>();
            viewBuilder.Services.AddTransient<CartSummaryPage>();

            viewBuilder.Services.AddTransient<CreateBookingLegacyPage>();
            viewBuilder.Services.AddTransient<DeparturesLegacyPage>();
            viewBuilder.Services.AddTransient<ChooseTicketsLegacyPage>();
            viewBuilder.Services.AddTransient<ConfirmBookingLegacyPage>();
            viewBuilder.Services.AddTransient<ServicesPage>();
            viewBuilder.Services.AddTransient<ServicePage>();
            viewBuilder.Services.AddTransient<BusStopDeparturesPage>();
            viewBuilder.Services.AddTransient<JourneyPlannerPage>();
            viewBuilder.Services.AddTransient<JourneyPlannerResultsPage>();
            viewBuilder.Services.AddTransient<JourneyPlannerResultsDetailPage>();
            viewBuilder.Services.AddTransient<FareCalculatorPage>();
            viewBuilder.Services.AddTransient<FareCalculatorResultsPage>();
            viewBuilder.Services.AddTransient<GroupTicketsPage>();
            viewBuilder.Services.AddTransient<BuyTicketsPage>();
            viewBuilder.Services.AddTransient<TicketDetailPage>();
            viewBuilder.Services.AddTransient<MyTicketsPage>();
            viewBuilder.Services.AddTransient<ETicketPage>();
            viewBuilder.Services.AddTransient<MTicketPage>();
            viewBuilder.Services.AddTransient<EmbeddedPaymentPage>();
            viewBuilder.Services.AddTransient<CartPage>();
            viewBuilder.Services.AddTransient<CheckoutPage>();
            return viewBuilder;
        }

        private static MauiAppBuilder RegisterFirebase(this MauiAppBuilder builder)
        {
            builder.ConfigureLifecycleEvents(events =>
            {
                events.AddAndroid(android =>
                {
                    android.OnCreate((activity, bundle) =>
                    {
                        FirebaseApp.InitializeApp(activity);
                        Firebase.Crashlytics.FirebaseCrashlytics.Instance.SetCrashlyticsCollectionEnabled(true);
                        Firebase.Crashlytics.FirebaseCrashlytics.Instance.SendUnsentReports();

                        FirebaseConfigService.Initialize(builder.Configuration.GetChildren());
                        NotificationService.Initialize();
                    });
                });
            });

            return builder;
        }

        public static MauiAppBuilder RegisterLifeCycleEvents(this MauiAppBuilder builder)
        {
            return builder.ConfigureLifecycleEvents(events =>
            {
                events.AddAndroid(android =>
                {
                    android.OnActivityResult((activity, requestCode, resultCode, data) =>
                    {
                        trace("OnActivityResult", requestCode.ToString());
                    });

                    android.OnStart(activity =>
                    {
                        trace("OnStart");
                        WeakReferenceMessenger.Default.Send(new LifecycleOnStartMessage());
                    });

                    android.OnCreate((activity, bundle) =>
                    {
                        trace("OnCreate");

                        // Handle HTTPS App Links
                        string action = activity.Intent?.Action;
                        string data = activity.Intent?.Data?.ToString();

                        if (action == Android.Content.Intent.ActionView && data != null)
                        {
                            Task.Run(() => HandleAppLink(data)); // Handle app link
                        }
                    });

                    android.OnBackPressed(activity =>
                    {
                        trace("OnBackPressed");
                        // Don't eat the event so navigation works as per default behaviour.
                        return false;
                    });

                    android.OnStop(activity => trace("OnStop"));
                });
            });
        }

        private static void HandleAppLink(string url)
        {
            // Parse the URL and navigate to the appropriate page
            if (Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out Uri uri))
            {
                Application.Current?.SendOnAppLinkRequestReceived(uri);
            }
        }

        // Control layout bug fixes
        private static void HandlerOverrides()
        { 
            Microsoft.Maui.Handlers.EntryHandler.Mapper.AppendToMapping("Entry", (handler, view) =>
            {
            });

            Microsoft.Maui.Handlers.SearchBarHandler.Mapper.AppendToMapping("SearchBar", (handler, view) =>
            {
#if ANDROID
                handler.PlatformView.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.Transparent);

                var tintableIcon = handler.PlatformView.GetChildAt(0) as Android.Widget.LinearLayout;
                tintableIcon = tintableIcon?.GetChildAt(2) as Android.Widget.LinearLayout;
                tintableIcon = tintableIcon?.GetChildAt(1) as Android.Widget.LinearLayout;

                if (tintableIcon != null)
                {
                    tintableIcon.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.Transparent);
                }
#endif
            });
        }

        internal static bool trace(string eventName, string? type = null)
        {
            return true; // continue with the default behavior
        }
    }
}
