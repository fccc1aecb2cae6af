/*
 * Declares the app's asynchronous calls to its backend: sign-in and account management, bookings
 * and the booking checkout session, ticket browsing and activation, the product cart and payment,
 * timetable and live vehicle data, Google place search and directions, and friends. Every member
 * returns a Task, so callers await each call. Regions are passed as a string for service updates
 * and ticket queries but as an int id for bookings and timetable data, so callers need both forms.
 * Several cart and session members take no id, so which cart or session they act on is fixed
 * outside their parameters.
 */
using System.ComponentModel.DataAnnotations;
using MibeNo;
using PelriTia.Models;
using System.Text.Json;
using PelriTia.Models.BookingLegacy;


namespace PelriTia.Services
{
    public interface IAPIService
    {
        /// <summary>
        /// Register, password login and MSAL login each return a JWT from a single call; the phone
        /// route below takes two calls.
        /// </summary>
        Task<JWT> RegisterAsync(RegisterUserPassInputModel registerUserPass);
        Task<JWT> LoginAsync(LoginUserPassInputModel loginUserPass);
        Task<JWT> LoginMSALAsync(string token);
        /// <summary>
        /// Step one takes the phone input and returns a UsernameModel; step two then takes the
        /// phone together with the code and returns the JWT.
        /// </summary>
        Task<UsernameModel> LoginPhoneStepOneAsync(LoginPhoneInputModel input);
        Task<JWT> LoginPhoneStepTwoAsync(LoginPhoneAndCodeInputModel input);

        Task<UserModel> GetUserAsync();
        Task<UserModel> UpdateUserAsync(UpdateUserModel input);
        Task<bool> ForgotPasswordAsync(ForgotPasswordInputModel input);
        /// <summary>
        /// Takes the reset token and the user id as separate strings and reports the outcome only
        /// as a bool.
        /// </summary>
        Task<bool> ResetPasswordAsync(string token, string userId, string password);
        /// <summary>
        /// Exchanges the token passed in for a new JWT.
        /// </summary>
        Task<JWT> RefreshTokenAsync(string token);
        Task<MarketingPreferencesModel> GetMarketingPreferencesAsync();
        Task<MarketingPreferencesModel> SaveMarketingPreferencesAsync(MarketingPreferencesModel preferencesInputModel);
        Task<DocumentsResponseModel> GetDocumentsAsync();
        Task<RssListModelModel> GetServiceUpdatesAsync(string region);
        Task<FeedConfigurationModel<NewsItemModel>> GetNewsUpdatesAsync();
        Task SupportRequestAsync(SupportInputModel input);
        Task<MapThemes> GetMapThemes();

        // Bookings
        Task<List<BookingResponseModel>> GetBookingsAsync(int? regionId, DateTime? startDate, 
            DateTime? endDate);
        Task<BookingResponseModel> GetBookingAsync(int bookingId);
        Task CancelBookingAsync(int bookingId);
        /// <summary>
        /// Edits the booking using a departure id string and returns a BookingResponseModel.
        /// </summary>
        Task<BookingResponseModel> EditBookingAsync(int bookingId, string departureId);

        Task<BookingConfigurationEntity> GetBookingConfigurationAsync();
        Task<FareZoneResponseModel> GetFareZonesAsync(int? regionId);
        Task<PassengerOptionsResponseModel> GetPassengerOptionsAsync();
        /// <summary>
        /// Query values travel as an untyped string-to-object dictionary, so key names and value
        /// types are not checked at compile time.
        /// </summary>
        Task<BookingTimesResp> QueryTripsAsync(Dictionary<string, object> keyValuePairs);


        /// <summary>
        /// Both departure ids are nullable strings; the call returns the new CartSessionEntity.
        /// </summary>
        Task<CartSessionEntity> BookingSessionStartAsync(string? outboundDepartureId, string? inboundDepartureId);
        /// <summary>
        /// The remaining session calls take no session id; only Update and Confirm pass the cart
        /// back in.
        /// </summary>
        Task<CartSessionEntity> BookingSessionGetAsync();
        Task BookingSessionRemovePromoCodeAsync();
        Task BookingSessionApplyPromoCodeAsync(string code);
        Task<CartSessionEntity> BookingSessionUpdateAsync(CartSessionEntity cart);
        /// <summary>
        /// Confirm returns a PaymentIntentResponse for the cart passed in; Complete takes no
        /// arguments and also returns one.
        /// </summary>
        Task<PaymentIntentResponse> BookingSessionConfirmAsync(CartSessionEntity cart);
        Task<PaymentIntentResponse> BookingSessionCompleteAsync();
        Task RateBooking(RateBookingInputModel rating);
        /// <summary>
        /// Pickup and drop-off stops are given as ATCO code strings, and the date is optional.
        /// </summary>
        Task<BusStopDepartureModel> GetBookingTimesForLineIdAsync(string lineId, string pickupAtcocode, string dropoffAtcocode, DateTime? date);

        // Tickets
        Task<BookingTicketResponseModel> GetBookingTickets(BookingsInputModel booking);
        Task<BookingsResponseModel> CreateBookingTimesAsync(BookingsInputModel bookings);


        // Regions
        Task<RegionResponseModel> GetRegionsAsync(bool? includeRunBy);

        // Notification Feed
        Task<NotificationsResponseModel> GetNotificationsAsync();
        /// <summary>
        /// Sends both the new and the old push token together with the platform, so both reach the
        /// implementation in one call.
        /// </summary>
        Task<TokenModel> UpdateNotificationTokenAsync(AppType type, string newToken, string oldToken);
        /// <summary>
        /// A subscription is a group name paired with an AppNotificationActionEnum, and the same
        /// pair is passed to subscribe and to unsubscribe.
        /// </summary>
        Task UnSubscribeToGroupAsync(string groupName, AppNotificationActionEnum action);
        Task SubscribeToGroupAsync(string groupName, AppNotificationActionEnum action);
        Task<NotificationSubscriptionResponseModel> GetSubscriptionsAsync();

        #region TICKETS

        // Tags
        Task<TicketTagsResponseModel> GetTags(string region, TicketCategory? category);

        // Gifting
        Task<bool> GiftTicket(string uniqueCode, int friendId);

        // Groups
        Task<GroupResponseItem> JoinGroupByRequest(int groupId);
        /// <summary>
        /// Joining by code carries an extra code string; joining by request sends only the group
        /// id.
        /// </summary>
        Task<GroupResponseItem> JoinGroupByCode(int groupId, string code);

        // Tickets
        Task<TicketsConfigurationModel> GetGroupTickets(int id, int limit, int offset, TicketCategory? category,
            string region, string[] tags, TicketFareType? fareType);
        Task<TicketGroupModel> GetGroups(string region);
        /// <summary>
        /// Paged by limit and offset; category and fare type are nullable filters, while region and
        /// tags are passed as given.
        /// </summary>
        Task<TicketsConfigurationModel> GetTickets(int limit, int offset, TicketCategory? category, string region,
            string[] tags, TicketFareType? fareType);
        /// <summary>
        /// Marked obsolete in favour of GetMyTicketByIdAsync, which looks the ticket up by numeric
        /// id instead of by unique code.
        /// </summary>
        [Obsolete("Use GetMyTicketByIdAsync")]
        Task<TicketItem> GetMyTicketByUniqueCodeAsync(string uniqueCode, string location, int? activatedTicketId);
        /// <summary>
        /// Paged by limit and offset, with nullable flags for including cancelled and gifted
        /// tickets.
        /// </summary>
        Task<MyTicketsResponseModel> GetMyTicketsAsync(int limit, int offset, string searchTerm, bool? includeCancelled, bool? includeGifted);
        Task<TicketItem> GetMyTicketByIdAsync(int id, string location, int? activatedTicketId);
        /// <summary>
        /// Resume and activate identify the ticket by unique code and pass a location string; only
        /// activation returns the TicketItem.
        /// </summary>
        Task ResumeTicket(string uniqueCode, string location);
        Task<TicketItem> ActivateTicket(string uniqueCode, string location);

        #endregion

        #region PRODUCT CART

        // Apis
        Task<CartModel> GetCart();
        /// <summary>
        /// In UpdateCart and AddToCart, quantity defaults to 1 when omitted; each of these cart
        /// calls returns a CartModel.
        /// </summary>
        Task<CartModel> UpdateCart(int id, int quantity = 1);
        Task<CartModel> AddToCart(int id, int quantity = 1);
        Task<CartModel> RemoveFromCart(int id);
        Task<CartModel> EmptyCart();

        Task<CartModel> ApplyPromoCodeToCart(string promocode);
        Task<CartModel> RemovePromoCodeToCart();
        /// <summary>
        /// Neither payment call takes arguments; PayFree reports the outcome as a bool, while
        /// InitiatePayment returns a PaymentIntentResponse.
        /// </summary>
        Task<bool> PayFree();
        Task<PaymentIntentResponse> InitiatePayment();

        // Orders
        Task<OrdersResponseModel> GetMyOrdersAsync(int? limit, int? offset);

        # endregion

        # region  DMS DATA

        /// <summary>
        /// Data for the entire region
        /// </summary>
        /// <param name="regionId">Region Id</param>
        Task<DataImportRegionModel> GetDMSDataAsync(int regionId, DateTime? date);
        /// <summary>
        /// Both region-wide DMS calls take an int region id and an optional date.
        /// </summary>
        Task<ServiceUpdateViewModel> GetDMSDataLineIdUpdatesAsync(int regionId, DateTime? date);
        /// <summary>
        /// Waypoints are fetched by an int line id, while BusStopDepartureInterface stores LineId
        /// as a string.
        /// </summary>
        Task<List<JourneyPatternWaypointRespModel>> GetRouteWaypointsAsync(int lineId);
        /// <summary>
        /// departAfter defaults to null, so callers may omit it.
        /// </summary>
        Task<BusStopDepartureModel> GetDeparturesAsync(string atcoCode, DateTime? departAfter = null);
        Task<LiveBusLocationUpdatesModel> GetVehiclesAsync(int regionId);
        
        /// <summary>
        /// Gets information about a specific vehicle using its reference
        /// </summary>
        /// <param name="vehicleRef">The unique reference identifier for the vehicle</param>
        /// <param name="regionId">The ID of the region to search in</param>
        /// <returns>A VehicleResponseModel containing detailed information about the requested vehicle</returns>
        Task<VehicleResponseModel> GetVehicleAsync(string vehicleRef, int regionId);

        # endregion

        # region Google

        /// <summary>
        /// Session and latLng are plain strings, so the coordinate format is left to the caller.
        /// </summary>
        Task<AutocompleteRequestRespModel> GoogleAutoCompleteAsync(string query, string session, string latLng);

        /// <summary>
        /// Date and time of day are passed separately; departArrival and the routing preference are
        /// free strings.
        /// </summary>
        Task<DirectionsRequestRespModel> GoogleRequestDirectionsAsync(string origin, string destination, DateTime date, TimeSpan time, string departArrival, string transitRoutingPreference);


        # endregion

        # region  Friends

        /// <summary>
        /// Gets a list of friends
        /// </summary>
        Task<List<FriendEntity>> GetFriends(string searchTerm = "");
        /// <summary>
        /// Create a new friend
        /// </summary>
        Task<FriendEntity> CreateFriend(string email, string firstname, string lastname);
        /// <summary>
        /// Delete a friend
        /// </summary>
        Task<bool> DeleteFriend(int id);

        # endregion
    }
}
