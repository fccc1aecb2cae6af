/*
 * States an order detail can be in; NotActivated is zero, and JSON uses the names.
 */
using System.Text.Json.Serialization;
namespace PelriTia.Models;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum OrderDetailStatus
{
    NotActivated,
    Activated,
    Expired,
    Cancelled,
    Pending,
    Paused
}
