/*
 * Ticket states; Active is zero, so an unset value reads as Active.
 */
using System.Text.Json.Serialization;
namespace PelriTia.Models;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum TicketStatus
{
    Active,
    Purchased,
    Expired,
    Pending,
    Paused,
    Cancelled,
    NotDetermined
}
