/*
 * Five priority levels ordered Lowest (0) to Highest (4), so numeric comparison ranks them.
 */
using System.Text.Json.Serialization;

namespace PelriTia.Models
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum Priority
    {
        Lowest,
        Low,
        Normal,
        High,
        Highest
    }
}
