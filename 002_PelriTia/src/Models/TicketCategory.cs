/*
 * Ticket categories; None sits fourth, so the default value is Bus, not None.
 */
using System.Text.Json.Serialization;

namespace PelriTia.Models;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum TicketCategory
{
    Bus,
    Mobile,
    Smart,
    None,
    BusPass
}
