/*
 * Defines the action objects NotificationModels.Parse returns, all deriving from ActionViewModel.
 * Parse sets Name to the actionView value for all but BookingNotificationAction.
 */
namespace PelriTia.Models
{
    public class RateBookingNotificationAction : ActionViewModel
    {
        public string BookingId { get; set; }
    }

    public class BookingsNotificationAction : ActionViewModel
    {
        public string UserId { get; set; }
    }
    public class NotificationsAction : ActionViewModel
    {
    }

    public class BookingNotificationAction : ActionViewModel
    {
        /// <summary>
        /// Parse fills each field from the first matching key and leaves it null when that key is
        /// absent.
        /// </summary>
        public string? Subject { get; set; }
        public string? Message { get; set; }
        public int? Id { get; set; }
        public string? UserId { get; set; }
        public string? Event { get; set; }
    }

    public class ActionViewModel
    {
        public string Name { get; set; }
    }
}
