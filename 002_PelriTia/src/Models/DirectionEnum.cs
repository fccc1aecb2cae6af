/*
 * Travel direction of a route; Unknown is zero, so it is the default value.
 */
using System.Text.Json.Serialization;
namespace PelriTia.Models;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum DirectionEnum
{
    Unknown,
    Inbound,
    Outbound,
    Clockwise,
    Anticlockwise
}
