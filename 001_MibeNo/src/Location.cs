/*
 * Geographic point stored as latitude and longitude doubles, built from numbers or from
 * invariant-culture strings, and printed either in full or truncated to a chosen number of decimal
 * places.
 */
using System.Globalization;
using MemoryPack;

namespace MibeNo;

[MemoryPackable]
public partial class Location
{
    public Location(double latitude, double longitude)
    {
        Latitude = latitude;
        Longitude = longitude;
    }

    /// <summary>
    /// double.Parse uses the invariant culture, so "51.5" parses the same on every device; malformed
    /// text throws FormatException.
    /// </summary>
    public Location(string latitude, string longitude) : this(double.Parse(latitude, CultureInfo.InvariantCulture), double.Parse(longitude, CultureInfo.InvariantCulture))
    {
    }

    /// <summary>
    /// MemoryPack picks this empty constructor when deserializing and then sets the two properties.
    /// </summary>
    [MemoryPackConstructor]
    public Location()
    {
    }

    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public override string ToString()
    {
        return $"{this.Latitude},{this.Longitude}";
    }
    public string Approx(int decimalPlaces = 3)
    {
        return
            $"{TruncatedCoordinate(Latitude, decimalPlaces)}," +
            $"{TruncatedCoordinate(Longitude, decimalPlaces)}";
    }
    /// <summary>
    /// Truncation goes toward zero instead of rounding: with 3 places, 51.50789 scales to 51507.89,
    /// truncates to 51507 and prints 51.507, while -0.12345 gives -0.123.
    /// </summary>
    internal static string TruncatedCoordinate(double? coord, int places)
    {
        // Approx always passes a value, so the empty string comes back only when a caller passes
        // null.
        if (!coord.HasValue)
        {
            return "";
        }
        var scale = Math.Pow(10, places);
        return (Math.Truncate(coord.Value * scale) / scale).ToString($"F{places}");
    }
}
