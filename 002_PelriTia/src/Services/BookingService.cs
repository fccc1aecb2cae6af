/*
 * Coordinates the bus booking flow on top of the fare-chart base. It loads and caches the booking
 * configuration, holds the chosen outbound and return departures, and drives a server-side cart
 * session through start, promo code, update, confirm and complete calls. Each cart call stores the
 * returned cart in Cart, whose setter broadcasts the change and re-arms the expiry countdown.
 * Payment runs either in-app by card or in an external browser. A BookingCompletedMessage, sent on
 * payment success or on countdown expiry, resets state and navigates to the bookings list. A
 * legacy path searches timetable departures by line for an outbound form and an optional return
 * form.
 */
using Humanizer;
using CommunityToolkit.Maui;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MibeNo;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using PelriTia.Helpers;
using PelriTia.Models;
using PelriTia.Models.BookingLegacy;
using static PelriTia.Models.WeakReferenceMessages;
using PelriTia.Resources.StringResources;
using PelriTia.Views;
using PelriTia.Views.Bookings;
using PelriTia.Views.Messaging;

namespace PelriTia.Services;

/// <summary>
/// SubmittedForm and SearchResults, which the reset methods clear, come from the FareChartService
/// base.
/// </summary>
public class BookingService : FareChartService, IBookingService
{
    public LegacyBookingFormViewModel? SubmittedLegacyForm
    {
        get;
        set;
    }

    public LegacyBookingFormViewModel? SubmittedLegacyReturnForm
    {
        get;
        set;
    }
    public BookingTimesResp? SearchLegacyResults
    {
        get;
        set;
    }

    /// <summary>
    /// Built lazily on first read; ClearResultsAsync sets it back to null so the next read rebuilds
    /// it from the current forms and departures.
    /// </summary>
    private List<BookingInputModel>? _legacyBookings;
    public List<BookingInputModel> LegacyBookings
    {
        get
        {
            if (_legacyBookings == null)
            {
                // SubmittedLegacyForm and OutboundDeparture must be set before the first read,
                // because the null-forgiving operator only silences warnings. A return entry is
                // added only when both the return form and the return departure exist, so a
                // one-way search gives a list of one.
                _legacyBookings = [new BookingInputModel(SubmittedLegacyForm!, OutboundDeparture!)];
                if (SubmittedLegacyReturnForm != null && ReturnDeparture != null) _legacyBookings.Add(new BookingInputModel(SubmittedLegacyReturnForm, ReturnDeparture));
            }
            return _legacyBookings;
        }
    }

    public BusStopDepartureBookingItemModel? OutboundDeparture { get; set; }
    public BusStopDepartureBookingItemModel? ReturnDeparture { get; set; }
    public PaymentOptionEntity? PaymentOptions { get; set; }
    private CartSessionEntity? cart;
    public CartSessionEntity? Cart 
    { 
        get => cart;
        // Every assignment, including null, sends BookingCartUpdatedMessage. The countdown is
        // re-armed only for a non-null cart, using that cart's ExpiryDate.
        set 
        {
            cart = value;
            WeakReferenceMessenger.Default.Send(new BookingCartUpdatedMessage(cart));
            if (cart != null)
            {
                Countdown.SetExpiry(cart.ExpiryDate, CountdownExpiredCallback());
            }
        } 
    }

    public BookingConfigurationEntity? Config { get; set; }
    public CountdownViewModel Countdown { get; set; }
    /// <summary>
    /// These are static and assigned in the constructor, so each new instance replaces the commands
    /// held by the previous one.
    /// </summary>
    public static IAsyncRelayCommand CreateBookingCommand { get; internal set; }
    public static IAsyncRelayCommand RedeemBookingCommand { get; internal set; }
    public BookingService(IAPIService apiService, IPopupService popupService, ICache memoryCache, IAuthenticationService authenticationService, INavigationService navigationService, IFirebaseConfigService configurationService) : base(apiService, popupService, memoryCache, authenticationService, navigationService, configurationService)
    {
        CreateBookingCommand = new AsyncRelayCommand(CreateBookingCommandAsync);
        RedeemBookingCommand = new AsyncRelayCommand(RedeemBookingCommandAsync);
        Countdown = new CountdownViewModel("remaining");
        // This call is not awaited, so construction finishes while the configuration load is still
        // running.
        ResetAllAsync();

        // When a new region is chosen, the three region-dependent cache entries are removed so
        // that the next fetch reloads them. A null region is ignored.
        WeakReferenceMessenger.Default.Register<PreferenceChange<Models.RegionModel>>(this, async (r, m) => {
            if (m.Value != null)
            {
                _memoryCache.ClearCache(CacheKeys.BookingFareZones);
                _memoryCache.ClearCache(CacheKeys.BookingPassengerOptions);
                _memoryCache.ClearCache(CacheKeys.BookingConfiguration);
                ResetAllAsync();
            }
        });

    }

    private async Task CreateBookingCommandAsync()
        => await _navigationService.GoToAsync("Bookings_CreateBooking");

    private async Task RedeemBookingCommandAsync()
        => await _navigationService.GoToAsync("Bookings_CreateBooking", new Dictionary<string, object> { { "redeem", true } });

    /// <summary>
    /// Returns null both when the bookings feature flag is off and on any other error; only the
    /// latter is reported through ExceptionMessage. Config keeps its previous value on failure.
    /// </summary>
    public async Task<BookingConfigurationEntity?> GetAndSetConfig()
    {
        try
        {
            // Throwing here lets the catch return null without sending an exception message.
            if (!_configurationService.FEATURE_BOOKINGS)
                throw new NotSupportedException("Not configured for bookings.");
            Config = await _GetBookingConfigurationAsync();
            return Config;
        }
        catch (Exception e)
        {
            if (e is NotSupportedException) return null;
            WeakReferenceMessenger.Default.Send(new ExceptionMessage(e));
            return null;
        }
    }

    /// <summary>
    /// Also drops the BookingCompletedMessage handler, so a completion or expiry after the reset no
    /// longer resets again or navigates.
    /// </summary>
    public async Task ResetAllAsync()
    {
        await GetAndSetConfig();
        SubmittedForm = null;
        ClearResultsAsync();
        Countdown.Reset();
        // Removes every cache entry whose key was recorded in the bookings collection, so cached
        // booking lists are fetched again.
        _memoryCache.ExpireCollection(CacheKeys.BookingsCacheCollection);
        WeakReferenceMessenger.Default.Unregister<BookingCompletedMessage>(this);
    }

    public async Task ClearResultsAsync()
    {
        // Config normally comes from the 60-minute cache, so this rarely calls the API.
        await GetAndSetConfig();
        SearchResults = null;
        OutboundDeparture = null;
        ReturnDeparture = null;
        // Goes through the setter, so listeners are told the cart is gone; the countdown is not
        // re-armed for null.
        Cart = null;
        _legacyBookings = null;
        SearchLegacyResults = null;
    }

    /// <summary>
    /// Cache-aside lookup: a hit returns the cached entity, and a miss fetches it and caches it
    /// with a 60-minute absolute expiry.
    /// </summary>
    private async Task<BookingConfigurationEntity> _GetBookingConfigurationAsync()
    {
        const CacheKeys key = CacheKeys.BookingConfiguration;
        var cached = _memoryCache.GetCache<BookingConfigurationEntity>(key);
        if (cached != null) return cached;

        var data = await _apiService.GetBookingConfigurationAsync();
        _memoryCache.SetCache(key, data, TimeSpan.FromMinutes(60));
        return data;
    }
    public async Task<CartSessionEntity> BookingSessionStartAsync()
    {
        // Requires OutboundDeparture with an Id; the return Id is null for a one-way trip.
        var cart = (await _apiService.BookingSessionStartAsync(OutboundDeparture!.Id!, ReturnDeparture?.Id));
        // The completion handler is registered before Cart is set, so an expiry fired by the new
        // countdown is already handled.
        RegisterBookingSession();
        return Cart = cart;
    }

    private void RegisterBookingSession()
    {
        // Unregistering first avoids the exception WeakReferenceMessenger throws when a recipient
        // registers twice for the same message type.
        WeakReferenceMessenger.Default.Unregister<BookingCompletedMessage>(this);
        WeakReferenceMessenger.Default.Register<BookingService, BookingCompletedMessage>(this, async (r, m) => {
            r.ResetAllAsync();
            // The "///" prefix makes this an absolute Shell route, which replaces the navigation
            // stack.
            await r._navigationService.GoToAsync("///Bookings_MyBookings");
        });
    }

    public async Task<CartSessionEntity> BookingSessionApplyPromoCodeAsync(string code)
    {
        // Applying the code does not return a cart, so the cart is fetched again.
        await _apiService.BookingSessionApplyPromoCodeAsync(code);
        var cart = await _apiService.BookingSessionGetAsync();
        return Cart = cart;
    }

    public async Task<CartSessionEntity> BookingSessionRemovePromoCodeAsync()
    {
        await _apiService.BookingSessionRemovePromoCodeAsync();
        var cart = await _apiService.BookingSessionGetAsync();
        return Cart = cart;
    }

    public async Task<CartSessionEntity> BookingSessionGetAsync()
    {
        var cart = await _apiService.BookingSessionGetAsync();
        return Cart = cart;
    }

    public async Task<CartSessionEntity> BookingSessionUpdateAsync()
    {
        // Sends the locally held Cart, so a session must already have been started.
        var cart = await _apiService.BookingSessionUpdateAsync(Cart!);
        return Cart = cart;
    }

    public async Task<PaymentIntentResponse> BookingSessionConfirmAsync()
    {
        var paymentIntent = await _apiService.BookingSessionConfirmAsync(Cart!);
        // PaymentOptions is read by both pay methods, so this call must run before either of them.
        PaymentOptions = paymentIntent.PaymentOptions;
        return paymentIntent;
    }

    public async Task<PaymentIntentResponse> BookingSessionCompleteAsync() => await _apiService.BookingSessionCompleteAsync();

    /// <summary>
    /// Sets up one-shot listeners: whichever of success or cancel arrives first removes both.
    /// Success is turned into a BookingCompletedMessage, which triggers the reset and navigation
    /// registered in RegisterBookingSession.
    /// </summary>
    private void ListenToPaymentMessages()
    {
        WeakReferenceMessenger.Default.Unregister<PaymentSuccessMessage>(this);
        WeakReferenceMessenger.Default.Unregister<PaymentCancelledMessage>(this);
        WeakReferenceMessenger.Default.Register<PaymentSuccessMessage>(this, (r, m) => {
            WeakReferenceMessenger.Default.Send(new BookingCompletedMessage());
            WeakReferenceMessenger.Default.Unregister<PaymentSuccessMessage>(this);
            WeakReferenceMessenger.Default.Unregister<PaymentCancelledMessage>(this);
        });
        WeakReferenceMessenger.Default.Register<PaymentCancelledMessage>(this, (r, m) => {
            WeakReferenceMessenger.Default.Unregister<PaymentSuccessMessage>(this);
            WeakReferenceMessenger.Default.Unregister<PaymentCancelledMessage>(this);
        });
    }

    /// <summary>
    /// After the popup closes, the callback sends BookingCompletedMessage; it resets state only if
    /// RegisterBookingSession has registered a handler.
    /// </summary>
    private Func<Task> CountdownExpiredCallback()
    {
        return async () => {
            await _popupService.ShowPopupAsync<ErrorMessagingViewModel>(Shell.Current, IStyleService.DefaultPopupOptions, new Dictionary<string, object>
            {
                ["Title"] = ErrorResources.BookingSessionExpiredTitle,
                ["Message"] = ErrorResources.BookingSessionExpired,
                ["Button"] = AppResources.OK
            });
            WeakReferenceMessenger.Default.Send(new BookingCompletedMessage());
        };
    }

    public async Task PayWithCardAsync()
    {
        ListenToPaymentMessages();
        // Set before leaving the app so the payment result screen knows where to go afterwards.
        _navigationService.RedirectRouteAfterPaying = "///Bookings_MyBookings";
        await _navigationService.GoToAsync("Pay", new Dictionary<string, object>
        {
            { "Url", PaymentOptions!.PaymentUrl },
        });
    }

    public async Task PayWithWalletAsync()
    {
        ListenToPaymentMessages();
        _navigationService.RedirectRouteAfterPaying = "///Bookings_MyBookings";

        var base_url = _configurationService.GetString(IFirebaseConfigService.url_portal);
        // The cancel and success URLs are the portal base plus fixed paths. They are appended to
        // PaymentUrl as a query string that starts with '?', without URL encoding.
        var cancelUrl = base_url + "/app/paymentCancelled";
        var successUrl = base_url + "/app/paymentSuccess";

        await _navigationService.GoToUrl(PaymentOptions!.PaymentUrl! + $"?success_url={successUrl}&cancel_url={cancelUrl}", BrowserLaunchMode.External);
    }

    public async Task<BookingResponseModel?> EditBookingAsync(int bookingId, string departureId)
    {
        var cart = await _apiService.EditBookingAsync(bookingId, departureId);
        // Expires the cached booking lists so the edited booking shows on the next load.
        _memoryCache.ExpireCollection(CacheKeys.BookingsCacheCollection);
        return cart;
    }


    private async Task<List<BusStopDepartureBookingItemModel>> GetBookingTimesAsync(LegacyBookingFormViewModel? form)
    {
        // A null form returns an empty list, which gives one-way searches an empty Return.
        if (form is null) return new List<BusStopDepartureBookingItemModel>() { };

        var service = form.Service.Value as ServiceItem;
        var stop = form.Origin.Value as StopItem;
        var destination = form.Destination.Value as StopItem;
        // A return form holds the submitted route; its journeys run from the destination back.
        if (form.Direction == Direction.Inbound) (stop, destination) = (destination, stop);

        // The line id goes out as a string and each result's LineId is parsed back with int.Parse.
        // Id stays null because these timetable departures carry no booking id.
        var resp = (await _apiService.GetBookingTimesForLineIdAsync(service!.LineId.ToString(), stop.AtcoCode, destination.AtcoCode, form.Date))
            .Items
            .Select((x) => new BusStopDepartureBookingItemModel
            {
                Id = null,
                Service = new BusStopDepartureServiceModel
                {
                    Name = x.LineName,
                    Towards = x.Towards,
                    LineId = int.Parse(x.LineId),
                },
                BookingOptions = x.BookingOptions,
                Pickup = new BusStopModelWithDepartureTimes
                {
                    Name = x.Pickup.Name,
                    Locality = x.Pickup.Locality,
                    Bearing = x.Pickup.Bearing,
                    Indicator = x.Pickup.Indicator,
                    BusStopType = x.Pickup.BusStopType,
                    StopType = x.Pickup.StopType,
                    AtcoCode = x.Pickup.AtcoCode,
                    Timings = new BusStopTimingsModel
                    {
                        DepartureTime = x.DepartureTime,
                        ArrivalTime = null,
                        RealTime = new RealtimeBusStopTimingsModel
                        {
                            Status = x.RealTimeStatus,
                        }
                    },
                },
                DropOff = new BusStopModelWithDepartureTimes
                {
                    Name = x.DropOff.Name,
                    Locality = x.DropOff.Locality,
                    Bearing = x.DropOff.Bearing,
                    Indicator = x.DropOff.Indicator,
                    BusStopType = x.DropOff.BusStopType,
                    StopType = x.DropOff.StopType,
                    AtcoCode = x.DropOff.AtcoCode,
                    Timings = new BusStopTimingsModel
                    {
                        DepartureTime = null,
                        ArrivalTime = x.ArrivalTime,
                        RealTime = new RealtimeBusStopTimingsModel
                        {
                            Status = x.RealTimeStatus,
                        }
                    }
                }
            })
            .ToList();
        return resp;
    }

    public async Task<BookingTimesResp?> GetBookingTimesForLineIdAsync(LegacyBookingFormViewModel form, LegacyBookingFormViewModel? returnForm)
    {
        // The forms are stored before searching so LegacyBookings can use them later.
        SubmittedLegacyForm = form;
        SubmittedLegacyReturnForm = returnForm;
        var out_task = GetBookingTimesAsync(form);
        var ret_task = GetBookingTimesAsync(returnForm);

        // Both searches run concurrently; if either fails, the exception propagates here. The
        // awaits that follow only unwrap results that have already completed.
        await Task.WhenAll([out_task, ret_task]);

        var outboundResults = await out_task;
        var returnResults = await ret_task;

        var model = new BookingTimesResp
        {
            Out = outboundResults,
            Return = returnResults
        };
        return SearchLegacyResults = model;
    }

    /// <summary>
    /// Both methods pass straight through to the API service, with no caching or state change.
    /// </summary>
    public async Task<BookingTicketResponseModel?> GetBookingTicketsAsync(BookingsInputModel bookings) => await _apiService.GetBookingTickets(bookings);
    public async Task<BookingsResponseModel?> CreateBookingTimesAsync(BookingsInputModel bookings) => await _apiService.CreateBookingTimesAsync(bookings);
}
