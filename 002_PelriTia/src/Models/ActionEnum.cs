/*
 * Media kinds Audio, Video and Image, written to and read from JSON by name.
 */
using System.Text.Json.Serialization;

namespace PelriTia.Models
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ActionEnum
    {
        Audio,
        Video,
        Image
    }
}
