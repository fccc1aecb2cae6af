/*
 * Form field input kinds whose lowercase member names are also their JSON strings.
 */
using System.Text.Json.Serialization;

namespace PelriTia.Models
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum FieldType
    {
        text, 
        email,
        tel,
        number
    }
}
