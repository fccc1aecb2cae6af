/*
 * Fare banner kinds: None at zero, then student, photocard, young person and group.
 */
using System.Text.Json.Serialization;

namespace PelriTia.Models;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum TicketFareBannerType
{
    None,
    StudentID,
    Photocard16_18,
    YoungPerson,
    Group
}
