/*
 * Broad source category of a notification; Unknown is zero and the default, serialized by name.
 */
using System.Text.Json.Serialization;

namespace PelriTia.Models
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum NotificationType
    {
        Unknown,
        BusScan,
        Booking,
        Manual,
        Ticket,
        Contact,
        Account
    }
}
