/*
 * Central service for Shell navigation, menu building, external links, deep links and payment
 * hand-offs. Bindable commands wrap private methods, and messenger registrations let other code
 * ask it to reauthenticate, navigate or refresh menus without holding a reference. Menus come from
 * one keyed table that is filtered by the current login state and remote config flags, and the
 * table is rebuilt on every lookup. Every Shell navigation is marshalled onto the main thread, and
 * a route starting with "///" first returns to the current tab's root. The payment methods
 * register one-shot message handlers before leaving the app, and ManagePendingAppLinks later turns
 * the returning link into those messages.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Maui;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using PelriTia.Resources.StringResources;
using PelriTia.Views.Messaging;
using PelriTia.Views.Rating;

namespace PelriTia.Services;
/// <summary>
/// The menus, the last requested action keys, the pending link and the redirect route are instance
/// state shared between the public methods and the message handlers registered in the constructor.
/// </summary>
public class NavigationService : INavigationService
{
    IAuthenticationService _authenticationService;
    IServiceProvider _serviceProvider;
    IFirebaseAnalyticsService _analyticsService;
    IFirebaseCrashlyticsService _crashService;
    IFirebaseConfigService _configService;
    IPopupService _popupService;
    public IAsyncRelayCommand AuthenticateCommand { get; }
    public IAsyncRelayCommand GoToAsync_Command { get; }
    public IAsyncRelayCommand GoToWithParametersAsync_Command { get; }
    public IAsyncRelayCommand SignOutCommand { get; }
    public ObservableCollection<MenuItem> AccountMenu { get; }
    public ObservableCollection<MenuItem> PrimaryActionMenu { get; }
    public Uri PendingUniversalLink { get; set; }
    public string RedirectRouteAfterPaying { get; set; }
    public ShellNavigationSource LastNavigationSource { get; set; } = ShellNavigationSource.Unknown;
    /// <summary>
    /// Keeps the keys from the last SetActionMenuItems call so that the login handler can rebuild
    /// the action menu under the new login state.
    /// </summary>
    DynamicMenuKey[] LastRequestedActionItems = [];
    public NavigationService(IAuthenticationService authenticationService,
                             IServiceProvider serviceProvider,
                             IFirebaseAnalyticsService analyticsService,
                             IFirebaseCrashlyticsService crashService,
                             IFirebaseConfigService configService,
                             IPopupService popupService)
    {
        _authenticationService = authenticationService;
        _serviceProvider = serviceProvider;
        _analyticsService = analyticsService;
        _crashService = crashService;
        _configService = configService;
        _popupService = popupService;

        // The commands are built once here and reused as the Command of many menu items, so each
        // item only differs by its CommandParameter.
        AuthenticateCommand = new AsyncRelayCommand(AuthenticateCommandAsync);
        GoToAsync_Command = new AsyncRelayCommand<string>(GoToCommandAsync);
        SignOutCommand = new AsyncRelayCommand(SignoutAsync);
        GoToWithParametersAsync_Command = new AsyncRelayCommand<RouteWithParams>(GoToWithParametersCommandAsync);

        AccountMenu = new ObservableCollection<MenuItem>();
        PrimaryActionMenu = new ObservableCollection<MenuItem>();

        // The reply is the Task returned by AuthenticateCommandAsync, so a sender that awaits its
        // request resumes after the login page has been pushed, not after the user signs in.
        WeakReferenceMessenger.Default.Register<NavigationService, RequestReauthentication>(this, (r, m) =>
        {
            m.Reply(r.AuthenticateCommandAsync());
        });
        // After sign-out only the authentication check runs again (andGoToRoot is false); the
        // returned Task is not awaited by the handler.
        WeakReferenceMessenger.Default.Register<NavigationService, SignedOutMessage>(this, (r, m) =>
        {
            r.InitializeAsync(false);
        });
        // Both menus are rebuilt because GetMenuItem reads IsLoggedIn when it builds items, so
        // items created before login keep the old visibility.
        WeakReferenceMessenger.Default.Register<NavigationService, IsLoggedInMesssage>(this, (r, m) =>
        {
            r.SetAccountMenu();
            r.SetActionMenuItems(LastRequestedActionItems);
        });
        // An empty Parameters dictionary is treated like null and takes the overload without
        // parameters.
        WeakReferenceMessenger.Default.Register<NavigationService, Models.WeakReferenceMessages.NavigationMessage>(this, async (r, m) =>
        {
            if (m.Parameters != null && m.Parameters.Count > 0)
            {
                await GoToAsync(m.Route, m.Parameters, m.Animate);
            }
            else
            {
                await GoToAsync(m.Route, m.Animate);
            }
        });



    }

    private async Task SignoutAsync()
    {
        // The popup returns a result wrapper; a null response or a null result counts as "No", so
        // dismissing the popup never signs out.
        var response = await _popupService.ShowPopupAsync<ConfirmMessagingViewModel, bool>(Shell.Current, options: IStyleService.DefaultPopupOptions, shellParameters: new Dictionary<string, object>
        {
            { "Title", "Are you sure you want to sign out?" },
            { "Message", $"You will need to sign in again to use some features of the app." },
            { "Button", AppResources.Yes },
            { "CancelButton", AppResources.No }
        });
        var confirmation = response?.Result ?? false;
        if (confirmation)
        {
            await _authenticationService.SignoutAsync();
            // The "///" prefix makes GoToAsync reset to the current tab root before moving to
            // Home.
            await GoToAsync($"///Home");
        }
    }

    /// <summary>
    /// Builds the whole table on every call, so the theme colour, config flags and login state are
    /// read fresh each time. Two filters run in turn: first any entry marked IsAuthenticated is
    /// dropped while logged out, then any entry whose IsConfiguredToShow is false. For example,
    /// when logged out, a request for Orders finds no entry and the method returns null; SignIn is
    /// the reverse, because its flag is !IsLoggedIn and it disappears once logged in.
    /// </summary>
    MenuItem GetMenuItem(DynamicMenuKey key)
    {
        // Falls back to black when there is no current Application or the resource is not a Color.
        var color = Application.Current?.Resources["ColorPrimary"] as Color ?? Colors.Black;

        // Some entries depend on config: YourDetails opens a read-only route when
        // FEATURE_ACCOUNT_READONLY is set, and BuyTickets shows the Claim text when only free
        // tickets exist. CreateBooking and RedeemBooking use static commands on BookingService
        // instead of a route.
        var items = new Dictionary<DynamicMenuKey, AuthMenuItem>
        {
            { DynamicMenuKey.YourDetails, new AuthMenuItem { IsAuthenticated = true, Text = AppResources.MenuYourDetails, IconImageSource = new FontImageSource { Glyph = "\uF2BD", FontFamily = "FontAwesomeSolid", Color = color}, Command = GoToAsync_Command, CommandParameter = _configService.FEATURE_ACCOUNT_READONLY ? "Account_YourDetailsReadonly" : "Account_YourDetails" } },
            { DynamicMenuKey.Orders, new AuthMenuItem { IsAuthenticated = true, Text = AppResources.MenuOrders, IconImageSource = new FontImageSource { Glyph = "\uF543", FontFamily = "FontAwesomeSolid", Color = color }, Command = GoToAsync_Command, CommandParameter = "Orders" } },
            { DynamicMenuKey.Notifications, new AuthMenuItem { IsAuthenticated = true, Text = AppResources.MenuNotifications, IconImageSource = new FontImageSource { Glyph = "\uF0F3", FontFamily = "FontAwesomeSolid", Color = color }, Command = GoToAsync_Command, CommandParameter = "Notifications" } },
            { DynamicMenuKey.MarketingPreferences, new AuthMenuItem { IsAuthenticated = true, Text = AppResources.MenuMarketingPreferences, IconImageSource = new FontImageSource { Glyph = "\uF674", FontFamily = "FontAwesomeSolid", Color = color }, Command = GoToAsync_Command, CommandParameter = "Account_MarketingPreferences" } },
            { DynamicMenuKey.DeleteAccount, new AuthMenuItem { IsAuthenticated = true, Text = AppResources.MenuRequestAccountDeletion, IconImageSource = new FontImageSource { Glyph = "\uF506", FontFamily = "FontAwesomeSolid", Color = color }, Command = GoToAsync_Command, CommandParameter = "Account_DeleteAccount" } },
            { DynamicMenuKey.SignOut, new AuthMenuItem { IsAuthenticated = true, Text = AppResources.MenuSignout, IconImageSource = new FontImageSource { Glyph = "\uF2F5", FontFamily = "FontAwesomeSolid", Color = color }, Command = SignOutCommand } },
            { DynamicMenuKey.MyTickets, new AuthMenuItem { IsAuthenticated = true, IsConfiguredToShow = _configService.FEATURE_MY_TICKETS, Text = AppResources.MenuMyTickets, IconImageSource = new FontImageSource { Glyph = "\uF2C2", FontFamily = "FontAwesomeSolid", Color = color }, Command = GoToAsync_Command, CommandParameter = "///MyTickets" } },
            { DynamicMenuKey.BuyTickets, new AuthMenuItem { IsAuthenticated = false, IsConfiguredToShow = _configService.FEATURE_TICKETS, Text = _configService.OPTION_HAS_ONLY_FREE_TICKETS ? AppResources.Claim : AppResources.BuyTickets, IconImageSource = new FontImageSource { Glyph = "\uF3FF", FontFamily = "FontAwesomeSolid", Color = color }, Command = GoToAsync_Command, CommandParameter = "///BuyTickets" } },
            { DynamicMenuKey.MyBookings, new AuthMenuItem { IsAuthenticated = false, IsConfiguredToShow = _configService.FEATURE_BOOKINGS, Text = AppResources.MenuBookings, IconImageSource = new FontImageSource { Glyph = "\uF274", FontFamily = "FontAwesomeSolid", Color = color }, Command = GoToAsync_Command, CommandParameter = "///Bookings_MyBookings" } },
            { DynamicMenuKey.CreateBooking, new AuthMenuItem { IsAuthenticated = false, IsConfiguredToShow = _configService.FEATURE_BOOKINGS, Text = AppResources.MakeBookingTitle, IconImageSource = new FontImageSource { Glyph = "\uF055", FontFamily = "FontAwesomeSolid", Color = color }, Command = BookingService.CreateBookingCommand } },
            { DynamicMenuKey.RedeemBooking, new AuthMenuItem { IsAuthenticated = false, IsConfiguredToShow = _configService.FEATURE_BOOKINGS_REDEEM, Text = AppResources.RedeemBooking, IconImageSource = new FontImageSource { Glyph = "\uF362", FontFamily = "FontAwesomeSolid", Color = color }, Command = BookingService.RedeemBookingCommand } },
            { DynamicMenuKey.Services, new AuthMenuItem { IsAuthenticated = false, Text = AppResources.Services, IconImageSource = new FontImageSource { Glyph = "\uF073", FontFamily = "FontAwesomeRegular", Color = color }, Command = GoToAsync_Command, CommandParameter = "///Services" } },
            { DynamicMenuKey.Friends, new AuthMenuItem { IsAuthenticated = true, IsConfiguredToShow = _configService.FEATURE_GIFTING, Text = AppResources.MenuFriendsAndFamily, IconImageSource = new FontImageSource { Glyph = "\uF500", FontFamily = "FontAwesomeSolid", Color = color }, Command = GoToAsync_Command, CommandParameter = "Friends" } },
            { DynamicMenuKey.SignIn, new AuthMenuItem { IsAuthenticated = false, IsConfiguredToShow = !_authenticationService.IsLoggedIn, Text = AppResources.MenuSignin, IconImageSource = new FontImageSource { Glyph = "\uF2F6", FontFamily = "FontAwesomeSolid", Color = color }, Command = AuthenticateCommand } },
            { DynamicMenuKey.Help, new AuthMenuItem { IsAuthenticated = false, Text = AppResources.MenuHelp, IconImageSource = new FontImageSource { Glyph = "\uF059", FontFamily = "FontAwesomeRegular", Color = color }, Command = GoToAsync_Command, CommandParameter = "///CompanyHelp" } },
            { DynamicMenuKey.ServiceUpdates, new AuthMenuItem { IsAuthenticated = false, IsConfiguredToShow = _configService.FEATURE_SERVICE_UPDATES, Text = AppResources.ServiceUpdatesTitle, IconImageSource = new FontImageSource { Glyph = "\uF071", FontFamily = "FontAwesomeSolid", Color = color }, Command = GoToAsync_Command, CommandParameter = "///Company_ServiceUpdates" } },
            { DynamicMenuKey.ContactUs, new AuthMenuItem { IsAuthenticated = false, Text = AppResources.ContactUsTitle, IconImageSource = new FontImageSource { Glyph = "\uF2B9", FontFamily = "FontAwesomeSolid", Color = color }, Command = GoToAsync_Command, CommandParameter = "///Company_Contact" } }
        }
        .Where((item) => item.Value.IsAuthenticated ? _authenticationService.IsLoggedIn : true); //exclude menus depending on authentication status
        // FirstOrDefault on the filtered pairs yields a default KeyValuePair when the key was
        // removed, so its Value is null rather than throwing.
        return items.Where((t) => t.Value.IsConfiguredToShow).FirstOrDefault((item) => item.Key.Equals(key)).Value;
    }

    /// <summary>
    /// Keeps the order of the requested keys and skips keys that resolve to null. A repeated key
    /// gives two separate MenuItem objects, and an empty argument list gives an empty list.
    /// </summary>
    public IEnumerable<MenuItem> GetMenuItems(params DynamicMenuKey[] keys)
    {
        var result = new List<MenuItem>();
        foreach (var key in keys)
        {
            var item = GetMenuItem(key);
            if (item != null)
            {
                result.Add(item);
            }
        }
        return result;
    }
    /// <summary>
    /// The keys are stored even when some of them are filtered out now, so a later login can bring
    /// those items back. The work runs on the main thread because clearing and adding to the
    /// ObservableCollection raises change events.
    /// </summary>
    public async Task SetActionMenuItems(params DynamicMenuKey[] keys)
    {
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            LastRequestedActionItems = keys;
            PrimaryActionMenu.Clear();
            foreach (var item in GetMenuItems(keys))
            {
                PrimaryActionMenu.Add(item);
            }
        });
    }
    /// <summary>
    /// When logged out, every requested key except SignIn requires authentication, so the menu
    /// holds only SignIn and Friends resolves to null. When logged in, SignIn is filtered out and
    /// Friends is placed after the first entry.
    /// </summary>
    public async Task SetAccountMenu()
    {
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            AccountMenu.Clear();
            foreach (var item in GetMenuItems(DynamicMenuKey.YourDetails, DynamicMenuKey.Orders, DynamicMenuKey.Notifications, DynamicMenuKey.MarketingPreferences, DynamicMenuKey.DeleteAccount, DynamicMenuKey.SignOut, DynamicMenuKey.SignIn))
            {
                AccountMenu.Add(item);

            }
            if(_configService.FEATURE_GIFTING)
            {
                var item = GetMenuItem(DynamicMenuKey.Friends);
                if (item != null)
                {
                    AccountMenu.Insert(1, item); //Friends & Family always second
                }

            }

        });
    }
    /// <summary>
    /// Does nothing when there is no current Shell. Any exception from the authentication check or
    /// the root navigation is recorded to Crashlytics and not rethrown, so startup callers never
    /// see a failure.
    /// </summary>
    public async Task InitializeAsync(bool andGoToRoot = true)
    {
        try
        {
            if (INavigationService.CurrentShell is not null)
            {
                await _authenticationService.EnsureIsAuthenticatedAsync();
                if (andGoToRoot)
                {
                    await GoToRootAsync(false);
                }
            }
        }
        catch (Exception e)
        {
            _crashService.RecordException(e);
        }
    }
    /// <summary>
    /// Uses the route of the Shell's current item with an absolute "//" prefix, which replaces the
    /// navigation stack with that item's root page. When the current item has no route, nothing
    /// happens.
    /// </summary>
    public async Task GoToRootAsync(bool animate = true)
    {
        var shell = INavigationService.CurrentShell;
        if (shell is not null)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var navRoute = Shell.Current.CurrentItem?.Route; //first route
                if (!string.IsNullOrEmpty(navRoute))
                {
                    await shell.GoToAsync(state: $"//{navRoute}");
                }
            });
        }

    }
    /// <summary>
    /// The route must not be null, because StartsWith is called on it; the command wrapper turns
    /// null into "".
    /// </summary>
    public async Task GoToAsync(string route, bool animate = true)
    {
        var shell = INavigationService.CurrentShell;
        if (shell is not null)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Going to root first drops pages pushed on the current tab, so the absolute route
                // does not leave them behind. When already on the main thread, the nested
                // InvokeOnMainThreadAsync in GoToRootAsync runs directly.
                if (route.StartsWith("///"))
                {
                    //clear navigation stack if root route before moving
                    await GoToRootAsync(false);
                }
                /// Navigate according to route
                await shell.GoToAsync(route, animate);
            });
        }
    }

    /// <summary>
    /// Same flow as the route-only overload; routeParameters are handed to Shell for the target
    /// page to receive.
    /// </summary>
    public async Task GoToAsync(string route, IDictionary<string, object> routeParameters, bool animate = true)
    {
        var shell = INavigationService.CurrentShell;
        if (shell is not null)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                if (route.StartsWith("///"))
                {
                    //clear navigation stack if root route before moving
                    await GoToRootAsync(false);
                }
                /// Navigate according to route
                await shell.GoToAsync(route, animate, routeParameters);
            });
        }
    }

    /// <summary>
    /// Pops exactly one page by using Shell's relative ".." route.
    /// </summary>
    public async Task GoBackAsync()
    {
        var shell = INavigationService.CurrentShell;
        if (shell is not null)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                /// Navigate back according to route
                await shell.GoToAsync($"..");
            });
        }
    }
    /// <summary>
    /// Splits the current Shell location into route segments and, if routePath is one of them, pops
    /// pages until it is last. For example, at "//Home/Cart/Pay" with routePath "Cart", the
    /// segments are [Home, Cart, Pay], one ".." is sent and the loop stops at [Home, Cart]. If
    /// routePath is absent or null, the fallback route is used, or the root when no fallback is
    /// given. Exceptions are caught here and not rethrown.
    /// </summary>
    public async Task GoBackToAsync(string routePath, string fallbackPath, IDictionary<string, object> routeParameters)
    {
        try
        {
            var shell = INavigationService.CurrentShell;
            if (shell is not null)
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    var segments = shell.CurrentState.Location.OriginalString.Split("/", StringSplitOptions.RemoveEmptyEntries);
                    if (!segments.Contains(routePath))
                    {
                        if (fallbackPath != null)
                        {
                            // A null parameter dictionary is replaced by an empty one so the
                            // overload with parameters is still chosen.
                            await GoToAsync(fallbackPath, routeParameters ?? new Dictionary<string, object>());
                        }
                        else
                        {
                            await GoToRootAsync();
                        }
                    }
                    else
                    {
                        while (segments.LastOrDefault() != routePath)
                        {
                            /// Navigate back according to route
                            await shell.GoToAsync($"..");
                            // The loop trims its local copy instead of re-reading the location, so
                            // it assumes each ".." removes exactly one segment.
                            segments = segments.SkipLast(1).ToArray();
                        }
                    }
                });
            }
        }
        catch (Exception e)
        {
        }
    }
    /// <summary>
    /// A relative route, so the login page is pushed over the current page rather than replacing
    /// the stack.
    /// </summary>
    async Task AuthenticateCommandAsync()
    {
        await GoToAsync($"Authentication_Login");
    }

    async Task GoToCommandAsync(string route)
    {
        await GoToAsync(route ?? "");
    }

    async Task GoToWithParametersCommandAsync(RouteWithParams options)
    {
        // A null options object becomes an empty route and an empty parameter dictionary.
        await GoToAsync(options?.Route ?? "", options?.RouteParameters ?? new Dictionary<string, object>());
    }

    /// <summary>
    /// Handles three kinds of string, each logged to analytics before it is opened: "mailto:" opens
    /// the email composer with the prefix removed, "tel:" opens the dialer with the prefix removed
    /// (for example "tel:0123" dials "0123"), and anything else must parse as an absolute Uri and
    /// opens in the browser with the given mode. Each of the first two branches returns even when
    /// the platform feature is unsupported, so it never falls through to the browser. Blank input
    /// does nothing.
    /// </summary>
    public async Task GoToUrl(string str, BrowserLaunchMode mode = BrowserLaunchMode.SystemPreferred)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(str)) { await Task.CompletedTask; return; }

            if (str.StartsWith("mailto:"))
            {
                _analyticsService.Log("email_link", new Dictionary<string, object>()
                {
                    { "value", str }
                });
                if (Microsoft.Maui.ApplicationModel.Communication.Email.Default.IsComposeSupported)
                {
                    var message = new Microsoft.Maui.ApplicationModel.Communication.EmailMessage
                    {
                        To = new List<string> { str.Replace("mailto:", "") }
                    };
                    await Microsoft.Maui.ApplicationModel.Communication.Email.Default.ComposeAsync(message);
                }
                return;
            }
            if (str.StartsWith("tel:"))
            {
                _analyticsService.Log("phone_link", new Dictionary<string, object>()
                {
                    { "value", str }
                });
                if (PhoneDialer.Default.IsSupported)
                {
                    PhoneDialer.Default.Open(str.Replace("tel:", ""));
                }
                return;
            }

            // A relative or malformed string throws here, and the catch below shows the exception
            // message in an alert.
            var uri = new Uri(str);
            _analyticsService.Log("external_link", new Dictionary<string, object>()
            {
                { "value", str }
            });
            await Browser.Default.OpenAsync(uri, mode);
        }
        catch (Exception ex)
        {
            INavigationService.CurrentShell?.DisplayAlert("Error", ex.Message, "OK");
        }
    }
    /// <summary>
    /// The link is copied and the property cleared before dispatching, so a second call does not
    /// handle the same link again. The branches are tested in order and the first match wins. For
    /// example, "/app/paymentSuccess" lower-cases to contain "paymentsuccess" and sends the success
    /// message picked up by ListenToPaymentMessages. The tickets and cart branches navigate only
    /// when logged in and otherwise do nothing. Unlike the other branches, the reset-password check
    /// is case-sensitive.
    /// </summary>
    public async Task ManagePendingAppLinks()
    {
        if (PendingUniversalLink is not null)
        {
            var link = PendingUniversalLink;
            PendingUniversalLink = null;
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                Console.WriteLine("Universal link: " + link.ToString());
                _analyticsService.Log("universal_link", new Dictionary<string, object>()
                {
                    { "value", link.ToString() }
                });
                var path = link.AbsolutePath;
                if (link.AbsolutePath.ToLower().Contains("paymentsuccess"))
                {
                    WeakReferenceMessenger.Default.Send(new Models.WeakReferenceMessages.PaymentSuccessMessage());
                }
                else if (link.AbsolutePath.ToLower().Contains("paymentcancelled"))
                {
                    WeakReferenceMessenger.Default.Send(new Models.WeakReferenceMessages.PaymentCancelledMessage());
                }
                else if (link.AbsolutePath.ToLower().Contains("tickets"))
                {
                    if (_authenticationService.IsLoggedIn)
                    {
                        await GoToAsync($"///MyTickets");
                    }
                }
                else if (link.AbsolutePath.ToLower().Contains("cart"))
                {
                    if (_authenticationService.IsLoggedIn)
                    {
                        await GoToAsync($"///Home/Cart");
                    }
                }
                else if (path.ToLower().Contains("app/bookings"))
                {
                    await GoToAsync($"///Bookings_MyBookings");
                }
                else if (path.Contains("app/reset-password"))
                {
                    var queryDictionary = System.Web.HttpUtility.ParseQueryString(link.Query);
                    // Each query key becomes a route parameter; a null key becomes "" and a null
                    // value becomes an empty anonymous object, so the reset page receives every
                    // key present in the query.
                    var dict = queryDictionary.AllKeys.ToDictionary(t => t ?? "", t => (object)queryDictionary[t] ?? new { });


                    await GoToAsync("Authentication_ResetPassword", dict);
                }
            });

        }
        return;
    }

    /// <summary>
    /// Does nothing without a Shell or with an empty list. A page that fails to open is recorded to
    /// Crashlytics, and the loop goes on with the next one.
    /// </summary>
    public async Task TryDumpPagesInStack(List<string> pages)
    {
        var shell = INavigationService.CurrentShell;
        if (shell != null && pages.Any())
        {
            // Each navigation is awaited in turn, so pages are pushed in list order and the
            // returned Task finishes after the last one.
            foreach (var p in pages)
            {
                // The try is inside the loop so that one bad route does not stop the rest of the
                // list.
                try
                {
                    await shell.GoToAsync(p, false);
                }
                catch (Exception e)
                {
                    _crashService.RecordException(e);
                }
            }
        }
    }

    /// <summary>
    /// Only ids that parse as an int open the rating popup, for example "42" becomes 42; any other
    /// string is ignored without feedback.
    /// </summary>
    public async Task RateBooking(string bookingId)
    {
        var shell = INavigationService.CurrentShell;
        if (shell is not null && int.TryParse(bookingId, out int id))
        {
            await _popupService.ShowPopupAsync<RatingViewModel>(shell, options: IStyleService.DefaultPopupOptions, shellParameters: new Dictionary<string, object> { { "bookingId", id } });
        }
    }

    /// <summary>
    /// The listeners are registered before navigating so that a success or cancel link arriving
    /// while the Pay page is open is handled.
    /// </summary>
    public async Task PayWithCardAsync(string url)
    {
        ListenToPaymentMessages();
        await GoToAsync("Pay", new Dictionary<string, object>()
        {
            { "Url", url },

        });
    }
    /// <summary>
    /// The success and cancel URLs are built under the portal URL with paths containing
    /// "paymentSuccess" and "paymentCancelled", which match ManagePendingAppLinks when the browser
    /// returns to the app. For example, a portal value P gives P/app/paymentSuccess and
    /// P/app/paymentCancelled. The wallet page opens in an external browser.
    /// </summary>
    public async Task PayWithWalletAsync(string url)
    {
        ListenToPaymentMessages();
        var portalUrl = _configService.GetString(IFirebaseConfigService.url_portal);
        var cancelRoute = $"{portalUrl}/app/paymentCancelled";
        var successRoute = $"{portalUrl}/app/paymentSuccess";

        var walletUrl = $"{url}?success_url={successRoute}&cancel_url={cancelRoute}";
        await GoToUrl(walletUrl, BrowserLaunchMode.External);

    }


    /// <summary>
    /// Unregistering first matters because WeakReferenceMessenger throws if the same recipient
    /// registers twice for one message type, which would happen when a second payment starts before
    /// the first one ends.
    /// </summary>
    void ListenToPaymentMessages()
    {
        WeakReferenceMessenger.Default.Unregister<Models.WeakReferenceMessages.PaymentSuccessMessage>(this);
        WeakReferenceMessenger.Default.Unregister<Models.WeakReferenceMessages.PaymentCancelledMessage>(this);
        // On success, the celebration and cache-clearing messages are sent first. Both handlers
        // are then removed, so each payment attempt is handled once, and the app returns to root
        // and then to any stored redirect route.
        WeakReferenceMessenger.Default.Register<Models.WeakReferenceMessages.PaymentSuccessMessage>(this, async (r, o) =>
        {
            WeakReferenceMessenger.Default.Send(new Models.WeakReferenceMessages.CelebrateMessage());
            //clear tickets and bookings cache and make them reload when user revisits
            WeakReferenceMessenger.Default.Send(new Models.WeakReferenceMessages.ClearMyTicketsAndBookingsCache());

            WeakReferenceMessenger.Default.Unregister<Models.WeakReferenceMessages.PaymentSuccessMessage>(this);
            WeakReferenceMessenger.Default.Unregister<Models.WeakReferenceMessages.PaymentCancelledMessage>(this);
            try
            {
                var shell = INavigationService.CurrentShell;
                if (shell is not null)
                {
                    await GoToRootAsync(false);
                    // The redirect route is cleared only after navigation succeeds; if it throws,
                    // the catch goes to root and the route stays set for the next payment.
                    if (RedirectRouteAfterPaying is string route)
                    {
                        await shell.GoToAsync(route);
                        RedirectRouteAfterPaying = null;
                    }
                }
            }
            catch (Exception e)
            {
                await GoToRootAsync();
            }

        });
        // Cancelling only removes both handlers, leaving the user on the current page.
        WeakReferenceMessenger.Default.Register<Models.WeakReferenceMessages.PaymentCancelledMessage>(this, (r, o) =>
        {
            WeakReferenceMessenger.Default.Unregister<Models.WeakReferenceMessages.PaymentSuccessMessage>(this);
            WeakReferenceMessenger.Default.Unregister<Models.WeakReferenceMessages.PaymentCancelledMessage>(this);
        });
    }


}
