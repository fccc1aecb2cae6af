// Stand-in for Microsoft.Maui.Maps.MapSpan (package Microsoft.Maui.Controls.Maps): a map region around a centre.

namespace Microsoft.Maui.Maps;

public sealed class MapSpan
{
    // Kilometres along one degree of a great circle (mean earth radius 6371 km).
    const double KilometersPerDegree = 6371 * Math.PI / 180;

    public MapSpan(Location center, double latitudeDegrees, double longitudeDegrees)
    {
        Center = center;
        LatitudeDegrees = latitudeDegrees;
        LongitudeDegrees = longitudeDegrees;
    }

    public Location Center { get; }

    public double LatitudeDegrees { get; }

    public double LongitudeDegrees { get; }

    /// <summary>Half the shorter side of the span.</summary>
    public Distance Radius => Distance.FromKilometers(
        Math.Min(LatitudeDegrees, LongitudeDegrees * LongitudeScale(Center)) * KilometersPerDegree / 2);

    public static MapSpan FromCenterAndRadius(Location center, Distance radius)
    {
        double latitudeDegrees = 2 * radius.Kilometers / KilometersPerDegree;
        return new MapSpan(center, latitudeDegrees, latitudeDegrees / LongitudeScale(center));
    }

    // A degree of longitude shrinks with the cosine of the latitude.
    static double LongitudeScale(Location center) => Math.Cos(center.Latitude * Math.PI / 180);
}
