/*
 * Booking sort choices by arrival, departure, trip duration or price, serialized by name.
 */
using System.Text.Json.Serialization;
namespace PelriTia.Models;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum BookingSortOptionEntity
{
    ArrivalTime,
    DepartureTime,
    TripDuration,
    Price
}
