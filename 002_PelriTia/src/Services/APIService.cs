/*
 * Each public method maps one back-end endpoint onto a few private helpers. Api builds the request
 * from the configured base URL, the path, any query values, the analytics tags and, when asked,
 * the bearer token; Get and the two Send overloads issue it; Call wraps them so that failures
 * reach callers in one shape. Get defaults to an anonymous call and Send to a signed-in one, so
 * each method's user flag decides whether secure storage is read. Google calls skip Api, use the
 * second client and add the API key instead of a token.
 */
using System.Globalization;
using Flurl;
using Flurl.Http;
using Flurl.Http.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MibeNo;
using PelriTia.Models;
using PelriTia.Models.BookingLegacy;

namespace PelriTia.Services;

/// <summary>
/// The back-end calls, over two named Flurl clients: "API" on the config's url_nsapi and "GOOGLE"
/// on url_google. Both URLs are read at each call, so a company change takes effect at once. User
/// calls carry the stored bearer token; TokenHandler refreshes it on a 401. A failed call throws a
/// FlurlHttpException whose message is the response body and whose inner exception is the original
/// failure.
/// </summary>
public class APIService : IAPIService
{
    /// <summary>
    /// The config key that holds the Google base URL. Through nameof its value is the text
    /// url_google, and because it is public and const, other code can name the same setting.
    /// </summary>
    public const string url_google = nameof(url_google);

    private readonly IFlurlClientCache _flurlClientCache;
    private readonly IFirebaseConfigService _configurationService;
    private readonly IBHAnalyticsShared _bhAnalytics;

    public APIService(IFlurlClientCache flurlClientCache, IFirebaseConfigService configurationService, IBHAnalyticsShared bhAnalytics, IServiceProvider serviceProvider)
    {
        _flurlClientCache = flurlClientCache;
        _configurationService = configurationService;
        _bhAnalytics = bhAnalytics;
        // TokenHandler needs the authentication service, which needs this service, so it is
        // resolved only when the client is first built.
        _flurlClientCache.Add("API", null, builder => builder.AddMiddleware(() => serviceProvider.GetRequiredService<TokenHandler>()));
        // The GOOGLE client gets no middleware, so its calls never pass through TokenHandler and
        // carry no bearer token.
        _flurlClientCache.Add("GOOGLE");
    }

    /// <summary>
    /// Read from config on every use, so register, login and refresh calls send the client id of
    /// the config that is current at that moment.
    /// </summary>
    private string ClientId => _configurationService.GetString(IFirebaseConfigService.identifier);

    /// <summary>
    /// Formats to whole seconds with a literal T and invariant digits, with no offset or fraction.
    /// The DateTime's Kind is not written, so a UTC value and a local value with the same clock
    /// reading give the same text. A null date gives null.
    /// </summary>
    private static string Iso(DateTime? date) => date?.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);

    /// <summary>
    /// The location argument tags the request for analytics. Url.Combine joins the base and the
    /// path with a single slash, whether or not either side already has one.
    /// </summary>
    private async Task<IFlurlRequest> Api(string path, object query, bool user, string location)
    {
        var request = _flurlClientCache.Get("API")
            .Request(Url.Combine(_configurationService.GetString(IFirebaseConfigService.url_nsapi), path))
            .SetQueryParams(query)
            .WithBHAnalyticsLocation(location);
        request.WithBHAnalytics(_bhAnalytics);
        // The token is read from secure storage on each call, so a token that TokenHandler
        // refreshed is picked up next time. A missing or empty token sends the request with no
        // Authorization header.
        if (user && await SecureStorage.Default.GetAsync("access_token") is string token && token != "")
            request.WithOAuthBearerToken(token);
        return request;
    }

    /// <summary>
    /// Only Flurl's exception is rethrown in the new shape, and other exceptions pass through
    /// unchanged. The original call is passed on and the original exception is kept as the inner
    /// one, so callers can still read the status code.
    /// </summary>
    private static async Task<T> Call<T>(Func<Task<T>> send)
    {
        try
        {
            return await send();
        }
        catch (FlurlHttpException ex)
        {
            // The body ({message, error_description, modelState}) is what the view models show.
            var body = await ex.GetResponseStringAsync();
            throw new FlurlHttpException(ex.Call, string.IsNullOrEmpty(body) ? ex.Message : body, ex);
        }
    }

    /// <summary>
    /// Anonymous unless user is true, so any endpoint that needs the signed-in user must pass it,
    /// as the account, booking and ticket reads do.
    /// </summary>
    private Task<T> Get<T>(string path, object query = null, bool user = false, string location = null) =>
        Call(async () => await (await Api(path, query, user, location)).GetJsonAsync<T>());

    /// <summary>
    /// Unlike Get, user defaults to true, so write calls are signed in unless they pass false, as
    /// the register, login, password and refresh calls do. With no body the request goes out with
    /// no content; otherwise the body is sent as JSON.
    /// </summary>
    private Task<T> Send<T>(HttpMethod verb, string path, object body = null, bool user = true, string location = null) =>
        Call(async () =>
        {
            var request = await Api(path, null, user, location);
            return await (body == null ? request.SendAsync(verb) : request.SendJsonAsync(verb, body)).ReceiveJson<T>();
        });

    /// <summary>
    /// Works like the generic Send, but the reply body is never read; the lambda returns the
    /// response only to give Call a type to await.
    /// </summary>
    private Task Send(HttpMethod verb, string path, object body = null, bool user = true, string location = null) =>
        Call(async () =>
        {
            var request = await Api(path, null, user, location);
            return body == null ? await request.SendAsync(verb) : await request.SendJsonAsync(verb, body);
        });

    /// <summary>
    /// The key is set last, and SetQueryParam replaces a parameter of the same name, so a key
    /// inside query never reaches the request. These calls carry no analytics tags and no token.
    /// </summary>
    private Task<T> Google<T>(string path, object query) =>
        Call(() => _flurlClientCache.Get("GOOGLE").Request(Url.Combine(_configurationService.GetString(url_google), path))
            .SetQueryParams(query)
            .SetQueryParam("key", _configurationService.GetString(IFirebaseConfigService.google_API_key))
            .GetJsonAsync<T>());

    // Account

    public Task<JWT> RegisterAsync(RegisterUserPassInputModel registerUserPass)
    {
        // ??= fills the client id only when the caller left it null, so a value already set on the
        // model is sent as it is.
        registerUserPass.ClientId ??= ClientId;
        return Send<JWT>(HttpMethod.Post, "api/account/register", registerUserPass, false);
    }

    public Task<JWT> LoginAsync(LoginUserPassInputModel loginUserPass)
    {
        loginUserPass.ClientId ??= ClientId;
        return Send<JWT>(HttpMethod.Post, "api/account/login", loginUserPass, false);
    }

    /// <summary>
    /// Here the input model is built inside the method, so the client id is always the config's
    /// current one.
    /// </summary>
    public Task<JWT> LoginMSALAsync(string token) =>
        Send<JWT>(HttpMethod.Post, "api/account/login/msal", new LoginMSALInputModel { ClientId = ClientId, Token = token }, false);

    /// <summary>
    /// Step one sends no client id; it is added only in step two, which returns the JWT.
    /// </summary>
    public Task<UsernameModel> LoginPhoneStepOneAsync(LoginPhoneInputModel input) =>
        Send<UsernameModel>(HttpMethod.Post, "api/account/login/phone", input, false);

    public Task<JWT> LoginPhoneStepTwoAsync(LoginPhoneAndCodeInputModel input)
    {
        input.ClientId ??= ClientId;
        return Send<JWT>(HttpMethod.Post, "api/account/login/phone/verify", input, false);
    }

    public Task<UserModel> GetUserAsync() => Get<UserModel>("api/account/me", user: true);

    public Task<UserModel> UpdateUserAsync(UpdateUserModel input) => Send<UserModel>(HttpMethod.Put, "api/account/me", input);

    public Task<bool> ForgotPasswordAsync(ForgotPasswordInputModel input) =>
        Send<bool>(HttpMethod.Post, "api/account/forgot-password", input, false);

    /// <summary>
    /// The reset token is sent as Guid and the user id as Id.
    /// </summary>
    public Task<bool> ResetPasswordAsync(string token, string userId, string password) =>
        Send<bool>(HttpMethod.Post, "api/account/reset-password", new ResetPasswordInputModel { Id = userId, Guid = token, NewPassword = password }, false);

    // Sent without the bearer token, so that a refused refresh does not go back through TokenHandler.
    public Task<JWT> RefreshTokenAsync(string token) =>
        Send<JWT>(HttpMethod.Post, "api/account/refresh", new RefreshJWTInputModel { RefreshToken = token, ClientId = ClientId }, false);

    public Task<MarketingPreferencesModel> GetMarketingPreferencesAsync() =>
        Get<MarketingPreferencesModel>("api/account/marketing-preferences", user: true);

    public Task<MarketingPreferencesModel> SaveMarketingPreferencesAsync(MarketingPreferencesModel preferencesInputModel) =>
        Send<MarketingPreferencesModel>(HttpMethod.Put, "api/account/marketing-preferences", preferencesInputModel);

    // Content

    public Task<DocumentsResponseModel> GetDocumentsAsync() => Get<DocumentsResponseModel>("api/content/documents");

    public Task<RssListModelModel> GetServiceUpdatesAsync(string region) =>
        Get<RssListModelModel>("api/content/service-updates", new { region });

    public Task<FeedConfigurationModel<NewsItemModel>> GetNewsUpdatesAsync() => Get<FeedConfigurationModel<NewsItemModel>>("api/content/news");

    public Task SupportRequestAsync(SupportInputModel input) => Send(HttpMethod.Post, "api/support", input);

    public Task<MapThemes> GetMapThemes() => Get<MapThemes>("api/content/map-themes");

    // Bookings

    public Task<List<BookingResponseModel>> GetBookingsAsync(int? regionId, DateTime? startDate, DateTime? endDate) =>
        Get<List<BookingResponseModel>>("api/bookings", new { regionId, startDate = Iso(startDate), endDate = Iso(endDate) }, true);

    public Task<BookingResponseModel> GetBookingAsync(int bookingId) => Get<BookingResponseModel>($"api/bookings/{bookingId}", user: true);

    /// <summary>
    /// Cancelling is a POST with no body to the booking's cancel path, and the reply is not read.
    /// </summary>
    public Task CancelBookingAsync(int bookingId) => Send(HttpMethod.Post, $"api/bookings/{bookingId}/cancel");

    /// <summary>
    /// The booking id is sent both in the path and in the body.
    /// </summary>
    public Task<BookingResponseModel> EditBookingAsync(int bookingId, string departureId) =>
        Send<BookingResponseModel>(HttpMethod.Put, $"api/bookings/{bookingId}", new EditBookingInputModel { Booking = bookingId, DepartureId = departureId });

    public Task<BookingConfigurationEntity> GetBookingConfigurationAsync() => Get<BookingConfigurationEntity>("api/bookings/configuration");

    public Task<FareZoneResponseModel> GetFareZonesAsync(int? regionId) => Get<FareZoneResponseModel>("api/bookings/fare-zones", new { regionId });

    public Task<PassengerOptionsResponseModel> GetPassengerOptionsAsync() => Get<PassengerOptionsResponseModel>("api/bookings/passenger-options");

    /// <summary>
    /// Each key of the dictionary becomes one query parameter, and the call is signed in.
    /// </summary>
    public Task<BookingTimesResp> QueryTripsAsync(Dictionary<string, object> keyValuePairs) =>
        Get<BookingTimesResp>("api/bookings/trips", keyValuePairs, true);

    /// <summary>
    /// The two departure ids go in an anonymous JSON body, and either may be null.
    /// </summary>
    public Task<CartSessionEntity> BookingSessionStartAsync(string? outboundDepartureId, string? inboundDepartureId) =>
        Send<CartSessionEntity>(HttpMethod.Post, "api/bookings/session", new { OutboundDepartureId = outboundDepartureId, InboundDepartureId = inboundDepartureId });

    public Task<CartSessionEntity> BookingSessionGetAsync() => Get<CartSessionEntity>("api/bookings/session", user: true);

    public Task BookingSessionRemovePromoCodeAsync() => Send(HttpMethod.Delete, "api/bookings/session/promocode");

    public Task BookingSessionApplyPromoCodeAsync(string code) =>
        Send(HttpMethod.Post, "api/bookings/session/promocode", new PromocodeInputModel { PromoCode = code });

    public Task<CartSessionEntity> BookingSessionUpdateAsync(CartSessionEntity cart) =>
        Send<CartSessionEntity>(HttpMethod.Put, "api/bookings/session", cart);

    public Task<PaymentIntentResponse> BookingSessionConfirmAsync(CartSessionEntity cart) =>
        Send<PaymentIntentResponse>(HttpMethod.Post, "api/bookings/session/confirm", cart);

    public Task<PaymentIntentResponse> BookingSessionCompleteAsync() =>
        Send<PaymentIntentResponse>(HttpMethod.Post, "api/bookings/session/complete");

    /// <summary>
    /// The booking id for the path is taken from the rating itself, and the whole rating is also
    /// sent as the body.
    /// </summary>
    public Task RateBooking(RateBookingInputModel rating) => Send(HttpMethod.Post, $"api/bookings/{rating.BookingId}/rating", rating);

    /// <summary>
    /// Anonymous; the optional date is sent in Iso's format.
    /// </summary>
    public Task<BusStopDepartureModel> GetBookingTimesForLineIdAsync(string lineId, string pickupAtcocode, string dropoffAtcocode, DateTime? date) =>
        Get<BusStopDepartureModel>("api/bookings/times", new { lineId, pickupAtcocode, dropoffAtcocode, date = Iso(date) });

    /// <summary>
    /// A POST that returns tickets, with the booking sent as the JSON body.
    /// </summary>
    public Task<BookingTicketResponseModel> GetBookingTickets(BookingsInputModel booking) =>
        Send<BookingTicketResponseModel>(HttpMethod.Post, "api/bookings/tickets", booking);

    public Task<BookingsResponseModel> CreateBookingTimesAsync(BookingsInputModel bookings) =>
        Send<BookingsResponseModel>(HttpMethod.Post, "api/bookings", bookings);

    // Regions

    public Task<RegionResponseModel> GetRegionsAsync(bool? includeRunBy) => Get<RegionResponseModel>("api/regions", new { includeRunBy });

    // Notifications

    public Task<NotificationsResponseModel> GetNotificationsAsync() => Get<NotificationsResponseModel>("api/notifications", user: true);

    /// <summary>
    /// AppId is the config's client id, and both the new and the old push token go in the body.
    /// </summary>
    public Task<TokenModel> UpdateNotificationTokenAsync(AppType type, string newToken, string oldToken) =>
        Send<TokenModel>(HttpMethod.Put, "api/notifications/token", new BHTokenUpdateInputModel { NewToken = newToken, OldToken = oldToken, AppId = ClientId, Type = type });

    /// <summary>
    /// The query is built by hand into the path. groupName is escaped, so "a b&amp;c" becomes
    /// "a%20b%26c", and the enum is written by its name through ToString.
    /// </summary>
    public Task UnSubscribeToGroupAsync(string groupName, AppNotificationActionEnum action) =>
        Send(HttpMethod.Delete, $"api/notifications/subscriptions?groupName={Uri.EscapeDataString(groupName)}&action={action}");

    /// <summary>
    /// Subscribing sends the same two values as a JSON body instead of a query.
    /// </summary>
    public Task SubscribeToGroupAsync(string groupName, AppNotificationActionEnum action) =>
        Send(HttpMethod.Post, "api/notifications/subscriptions", new { GroupName = groupName, Action = action });

    public Task<NotificationSubscriptionResponseModel> GetSubscriptionsAsync() =>
        Get<NotificationSubscriptionResponseModel>("api/notifications/subscriptions", user: true);

    // Tickets

    public Task<TicketTagsResponseModel> GetTags(string region, TicketCategory? category) =>
        Get<TicketTagsResponseModel>("api/tickets/tags", new { region, category });

    public Task<bool> GiftTicket(string uniqueCode, int friendId) =>
        Send<bool>(HttpMethod.Post, "api/my/tickets/gift", new TicketGiftInputModel { UniqueCode = uniqueCode, FriendId = friendId });

    /// <summary>
    /// Joining by request sends no body; joining by code sends the code in one.
    /// </summary>
    public Task<GroupResponseItem> JoinGroupByRequest(int groupId) => Send<GroupResponseItem>(HttpMethod.Post, $"api/tickets/groups/{groupId}/join");

    public Task<GroupResponseItem> JoinGroupByCode(int groupId, string code) =>
        Send<GroupResponseItem>(HttpMethod.Post, $"api/tickets/groups/{groupId}/join-code", new JoinGroupRequestModel { Code = code });

    /// <summary>
    /// tags is an array, so Flurl writes one tags parameter per element, as in tags=a&amp;tags=b.
    /// </summary>
    public Task<TicketsConfigurationModel> GetGroupTickets(int id, int limit, int offset, TicketCategory? category, string region, string[] tags, TicketFareType? fareType) =>
        Get<TicketsConfigurationModel>($"api/tickets/groups/{id}/tickets", new { limit, offset, category, region, tags, fareType }, true);

    public Task<TicketGroupModel> GetGroups(string region) => Get<TicketGroupModel>("api/tickets/groups", new { region }, true);

    public Task<TicketsConfigurationModel> GetTickets(int limit, int offset, TicketCategory? category, string region, string[] tags, TicketFareType? fareType) =>
        Get<TicketsConfigurationModel>("api/tickets", new { limit, offset, category, region, tags, fareType }, true);

    /// <summary>
    /// Uses the same query, token and analytics location as GetMyTicketByIdAsync, but finds the
    /// ticket by the unique code in the path.
    /// </summary>
    [Obsolete("Use GetMyTicketByIdAsync")]
    public Task<TicketItem> GetMyTicketByUniqueCodeAsync(string uniqueCode, string location, int? activatedTicketId) =>
        Get<TicketItem>($"api/my/tickets/code/{uniqueCode}", new { activatedTicketId }, true, location);

    public Task<MyTicketsResponseModel> GetMyTicketsAsync(int limit, int offset, string searchTerm, bool? includeCancelled, bool? includeGifted) =>
        Get<MyTicketsResponseModel>("api/my/tickets", new { limit, offset, searchTerm, includeCancelled, includeGifted }, true);

    public Task<TicketItem> GetMyTicketByIdAsync(int id, string location, int? activatedTicketId) =>
        Get<TicketItem>($"api/my/tickets/{id}", new { activatedTicketId }, true, location);

    /// <summary>
    /// location is passed by name, so body keeps its place and user keeps its default of true.
    /// </summary>
    public Task ResumeTicket(string uniqueCode, string location) =>
        Send(HttpMethod.Post, "api/my/tickets/resume", new TicketActivateModel { UniqueCode = uniqueCode }, location: location);

    public Task<TicketItem> ActivateTicket(string uniqueCode, string location) =>
        Send<TicketItem>(HttpMethod.Post, "api/my/tickets/activate", new TicketActivateModel { UniqueCode = uniqueCode }, location: location);

    // Product cart and orders

    public Task<CartModel> GetCart() => Get<CartModel>("api/cart", user: true);

    /// <summary>
    /// UpdateCart and AddToCart send the same body and differ only as PUT and POST; quantity is 1
    /// when left out.
    /// </summary>
    public Task<CartModel> UpdateCart(int id, int quantity = 1) =>
        Send<CartModel>(HttpMethod.Put, "api/cart/items", new CartItemInputModel { TicketFareId = id, Quantity = quantity });

    public Task<CartModel> AddToCart(int id, int quantity = 1) =>
        Send<CartModel>(HttpMethod.Post, "api/cart/items", new CartItemInputModel { TicketFareId = id, Quantity = quantity });

    /// <summary>
    /// Removing an item takes its id in the path; emptying deletes the cart path itself.
    /// </summary>
    public Task<CartModel> RemoveFromCart(int id) => Send<CartModel>(HttpMethod.Delete, $"api/cart/items/{id}");

    public Task<CartModel> EmptyCart() => Send<CartModel>(HttpMethod.Delete, "api/cart");

    public Task<CartModel> ApplyPromoCodeToCart(string promocode) =>
        Send<CartModel>(HttpMethod.Post, "api/cart/promocode", new PromocodeInputModel { PromoCode = promocode });

    public Task<CartModel> RemovePromoCodeToCart() => Send<CartModel>(HttpMethod.Delete, "api/cart/promocode");

    public Task<bool> PayFree() => Send<bool>(HttpMethod.Post, "api/cart/pay-free");

    public Task<PaymentIntentResponse> InitiatePayment() => Send<PaymentIntentResponse>(HttpMethod.Post, "api/cart/payment");

    public Task<OrdersResponseModel> GetMyOrdersAsync(int? limit, int? offset) => Get<OrdersResponseModel>("api/orders", new { limit, offset }, true);

    // DMS data

    public Task<DataImportRegionModel> GetDMSDataAsync(int regionId, DateTime? date) =>
        Get<DataImportRegionModel>($"api/dms/regions/{regionId}/data", new { date = Iso(date) });

    /// <summary>
    /// Like the region data call, this is anonymous and formats any date with Iso.
    /// </summary>
    public Task<ServiceUpdateViewModel> GetDMSDataLineIdUpdatesAsync(int regionId, DateTime? date) =>
        Get<ServiceUpdateViewModel>($"api/dms/regions/{regionId}/line-updates", new { date = Iso(date) });

    public Task<List<JourneyPatternWaypointRespModel>> GetRouteWaypointsAsync(int lineId) =>
        Get<List<JourneyPatternWaypointRespModel>>($"api/dms/lines/{lineId}/waypoints");

    /// <summary>
    /// departAfter defaults to null, which Iso passes on as null.
    /// </summary>
    public Task<BusStopDepartureModel> GetDeparturesAsync(string atcoCode, DateTime? departAfter = null) =>
        Get<BusStopDepartureModel>($"api/dms/stops/{atcoCode}/departures", new { departAfter = Iso(departAfter) });

    public Task<LiveBusLocationUpdatesModel> GetVehiclesAsync(int regionId) =>
        Get<LiveBusLocationUpdatesModel>($"api/dms/regions/{regionId}/vehicles");

    public Task<VehicleResponseModel> GetVehicleAsync(string vehicleRef, int regionId) =>
        Get<VehicleResponseModel>($"api/dms/regions/{regionId}/vehicles/{vehicleRef}");

    // Google

    public Task<AutocompleteRequestRespModel> GoogleAutoCompleteAsync(string query, string session, string latLng) =>
        Google<AutocompleteRequestRespModel>("maps/api/place/autocomplete/json", new { input = query, sessiontoken = session, location = latLng });

    /// <summary>
    /// departArrival becomes the name of the time parameter, so the caller picks which time is
    /// meant. Its value is date's day plus time, turned into a DateTimeOffset and then into Unix
    /// seconds; a local or unspecified date takes the phone's offset, and a UTC date takes none.
    /// alternatives=true asks for more than one route.
    /// </summary>
    public Task<DirectionsRequestRespModel> GoogleRequestDirectionsAsync(string origin, string destination, DateTime date, TimeSpan time, string departArrival, string transitRoutingPreference) =>
        Google<DirectionsRequestRespModel>("maps/api/directions/json", new Dictionary<string, object>
        {
            { "origin", origin },
            { "destination", destination },
            { "mode", "transit" },
            { departArrival, new DateTimeOffset(date.Date + time).ToUnixTimeSeconds() },
            { "transit_routing_preference", transitRoutingPreference },
            { "alternatives", "true" }
        });

    // Friends

    public Task<List<FriendEntity>> GetFriends(string searchTerm = "") => Get<List<FriendEntity>>("api/friends", new { searchTerm }, true);

    public Task<FriendEntity> CreateFriend(string email, string firstname, string lastname) =>
        Send<FriendEntity>(HttpMethod.Post, "api/friends", new NewFriendInputModel { EmailAddress = email, FirstName = firstname, LastName = lastname });

    /// <summary>
    /// Deleting returns the server's bool, and the id goes in the path.
    /// </summary>
    public Task<bool> DeleteFriend(int id) => Send<bool>(HttpMethod.Delete, $"api/friends/{id}");
}
