/*
 * Converts DateTime values for System.Text.Json by reading a parsed string marked as local time
 * and writing the round-trip "o" format.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PelriTia.Utils;

public class LocalDateTimeConverter : JsonConverter<DateTime>
{
    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // DateTime.Parse already converts strings with Z or an offset to local time; strings
        // without one are labelled Local without being shifted.
        return DateTime.SpecifyKind(DateTime.Parse(reader.GetString()), DateTimeKind.Local);
    }
    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToString("o"));
    }
}
