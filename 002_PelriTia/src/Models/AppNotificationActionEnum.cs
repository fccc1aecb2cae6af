/*
 * Action kinds for notification group subscriptions in IAPIService, written to and read from JSON
 * by name.
 */
using System.Text.Json.Serialization;

namespace PelriTia.Models
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum AppNotificationActionEnum
    {
        TicketScan,
        Generic,
        Service,
        Region,
        AppType,
        Booking,
        TicketScanGift,
        Contact
    }
}
