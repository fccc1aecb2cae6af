/*
 * Flow variants Default, Ticket and Fare, serialized to JSON by name.
 */
using System.Text.Json.Serialization;
namespace PelriTia.Models;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum FlowType
{
    Default,
    Ticket,
    Fare
}
