/*
 * Shapes the notification API responses: subscription lists, notification lists and per-user item
 * lists each pair a meta block with a list of objects. Each NotificationItem bundles a date, type,
 * event, subject and message content, and a details block whose members link it to a region,
 * service, stop, user, service update, booking, ticket or location.
 */
using MibeNo;
namespace PelriTia.Models;

public class NotificationSubscriptionResponseModel
{
    public SearchMetaResponse Meta { get; set; }
    public List<NotificationListItem> Objects { get; set; }
}

public class NotificationsResponseModel
{
    public SearchMetaResponse Meta { get; set; }
    public List<NotificationItem> Objects { get; set; }
}

/// <summary>
/// Adds the search term to the shared meta fields; both subscription and notification list
/// responses use it.
/// </summary>
public class SearchMetaResponse : MetaResponse
{
    public string SearchTerm { get; set; }
}

public class NotificationListItem
{
    public AppNotificationActionEnum Action { get; set; }
    public string GroupName { get; set; }
    public DateTime date { get; set; }
    public UserModel User { get; set; }
    public NotificationItem LatestUpdate { get; set; }
}

public class NotificationItem
{
    public DateTime Date { get; set; }
    public NotificationItemMetaData Details { get; set; }
    public NotificationMessage Content { get; set; }
    public NotificationType Type { get; set; }

    public NotificationEvent Event { get; set; }
}

public class NotificationItemMetaData
{
    public RegionModel Region { get; set; }
    public ServiceItem Service { get; set; }
    /// <summary>
    /// Reuses the journey-sequence Stop, so its location arrives as a LatLng with non-nullable
    /// coordinates.
    /// </summary>
    public Stop Stop { get; set; }
    public UserModel User { get; set; }
    public RssModelModel ServiceUpdate { get; set; }
    public BookingResponseModel Booking { get; set; }
    public DetailModel Ticket { get; set; }
    public NotificationLocationItem Location { get; set; }
}

public class NotificationDataItem
{
    public string AtcoCode { get; set; }
    public string Name { get; set; }
    public string LineName { get; set; }
}

public class NotificationLocationItem
{
    /// <summary>
    /// Nullable coordinates, so an absent value stays null instead of becoming 0.
    /// </summary>
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
}

public class NotificationItemsResponseModel
{
    public MetaResponse Meta { get; set; }
    public UserModel User { get; set; }
    public List<NotificationItem> Objects { get; set; }
}

public class NotificationMessage
{
    public string Subject { get; set; }
    public string Message { get; set; }
}
