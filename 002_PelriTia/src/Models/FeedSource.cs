using System.Text.Json.Serialization;
namespace PelriTia.Models;

/// <summary>
/// Written as names in JSON, so member names must match the feed source text.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum FeedSource
{
    /// <summary>
    /// NextStop smartphone app feed
    /// </summary>
    NextStopApp,
    /// <summary>
    /// VIX Stop Monitoring feed in SIRI-SX Protocol Format
    /// </summary>
    VixStopMonitoringFeed,
}
