/*
 * Notification event kinds, serialized by name; App through Booking repeat HelpIssue's first
 * fifteen names in order, but App is 10 here and 0 there, so only names line up.
 */
using System.Text.Json.Serialization;

namespace PelriTia.Models
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum NotificationEvent
    {
        Unknown,
        ScanOnBus,
        ScanOffBus,
        BookingUpdated,
        JourneyStarted,
        General,
        Service,
        Region,
        TicketExpiring,
        TicketPurchase,
        App,
        Vehicle,
        Passenger,
        LostProperty,
        Registering,
        RequestNewService,
        DeleteAccount,
        Other,
        Complaint,
        Commendation,
        Suggestion,
        DriverContact,
        Crash,
        BookACoach,
        Booking
    }
}
