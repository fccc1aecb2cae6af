using System.Collections.ObjectModel;
using MibeNo;
using PelriTia.Models;
using PelriTia.Views.Friends;
using PelriTia.Views.Notifications;

namespace PelriTia.Services;

/// <summary>
/// The app's data hub over IAPIService: cached reads (a force argument skips the cache), the
/// region's timetable and the service list built from it.
/// </summary>
public interface IDataManagementService
{
    // Timetable
    /// <summary>
    /// Empty until InitDMSData has loaded the region's timetable.
    /// </summary>
    DMSData QueryServices { get; }
    ObservableCollection<RichServiceItem> RichServices { get; }
    /// <summary>
    /// Not awaited by callers: progress and completion arrive as DMSDataUpdatingMessage,
    /// DMSDataUpdatedMessage and RichServicesUpdatedMessage; failures as ExceptionMessage.
    /// </summary>
    Task InitDMSData(bool useStoredData = true, bool checkForUpdates = true);
    Task UpdateRichServiceItems();
    Task UpdateRichServiceItem(RichServiceItem item);
    Task<ServiceItem?> GetServiceAndRoutes(List<string> tmcs);
    Task AssignWaypoints(RichServiceItem item);
    Task<RegionResponseModel> GetRegionsAsync();

    // Map
    Task<MapTheme> MapTheme();
    /// <summary>
    /// The theme's style for the code, else its "default" style, else an empty style.
    /// </summary>
    static MapStyle GetSafeMapStyle(MapTheme theme, string machineCode)
    {
        if (theme != null && (theme.TryGetValue(machineCode, out MapStyle style) || theme.TryGetValue("default", out style)))
            return style;
        return new MapStyle();
    }
    Task<List<LiveBusLocationUpdateModel>> GetVehiclesAsync();
    Task<Vehicle?> GetVehicleAsync(bool force, string vehicleRef);

    // Bookings
    Task<List<BookingResponseModel>> GetBookingsAsync(DateTime? startDate, DateTime? endDate, bool force);
    Task<BookingResponseModel> GetBookingAsync(int id, bool force);
    Task CancelBookingAsync(int id);
    Task RateBooking(RateBookingInputModel rating);

    // Tickets
    /// <summary>
    /// Data is the last list fetched; CreatedDate says when it was fetched. When the server can't
    /// be reached the list kept on the phone is returned.
    /// </summary>
    Task<CachedData<MyTicketsResponseModel>> GetMyTickets(bool force);
    Task<TicketItem> GetMyTicketByIdAsync(int ticketId, int? tripId, bool force);
    Task ResumeTicket(string uniqueCode);
    Task<TicketItem> ActivateTicket(string uniqueCode, int ticketId);
    Task<TicketGroupModel> GetTicketGroupsAsync(bool force);
    Task<GroupResponseItem> JoinGroupByRequest(int groupId);
    Task<GroupResponseItem> JoinGroupByCode(int groupId, string code);
    Task<bool> GiftTicketAsync(string uniqueCode, int friendId);

    // Cart, payment and orders
    Task<CartModel> GetCart();
    Task<CartModel> UpdateCart(int id, int quantity);
    Task<CartModel> AddToCart(int id, int quantity = 1);
    Task<CartModel> RemoveFromCart(int id);
    Task<CartModel> EmptyCart();
    Task<CartModel> ApplyPromoCodeToCart(string promocode);
    Task<CartModel> RemovePromoCodeToCart();
    Task<bool> PayFree();
    Task<PaymentIntentResponse> InitiatePayment();
    Task<OrdersResponseModel> GetMyOrdersAsync(int? limit, int? offset);

    // Notifications
    Task<NotificationsResponseModel> GetNotificationsAsync(bool force);
    Task<List<SubscriptionItem>> GetSubscriptionsAsync(bool force);
    Task SubscribeToGroupAsync(SubscriptionItem item);
    Task UnSubscribeToGroupAsync(SubscriptionItem item);
    Task UpdateNotificationTokenAsync(string token);

    // Friends
    Task<List<FriendEntity>> GetFriendsAsync(bool force);
    Task<FriendEntity> CreateFriendAsync(NewFriendFormViewModel form);
    Task<bool> DeleteFriendAsync(FriendEntity friend);

    // Account and content
    Task<MarketingPreferencesModel> GetMarketingPreferencesAsync();
    Task<MarketingPreferencesModel> SaveMarketingPreferencesAsync(MarketingPreferencesModel preferences);
    Task SupportRequestAsync(SupportInputModel input);
    Task<DocumentsResponseModel> GetDocumentsAsync();
    Task<RssListModelModel> GetServiceUpdatesAsync();
    Task<FeedConfigurationModel<NewsItemModel>> GetNewsUpdatesAsync();
}
