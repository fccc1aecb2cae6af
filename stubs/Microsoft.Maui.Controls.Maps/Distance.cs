// Stand-in for Microsoft.Maui.Maps.Distance (package Microsoft.Maui.Controls.Maps): a length on the earth's surface.

namespace Microsoft.Maui.Maps;

public readonly struct Distance
{
    Distance(double meters) => Meters = meters;

    public double Meters { get; }

    public double Kilometers => Meters / 1000;

    public static Distance FromKilometers(double kilometers) => new(kilometers * 1000);

    /// <summary>Great-circle distance between two positions.</summary>
    public static Distance BetweenPositions(Location position1, Location position2) =>
        FromKilometers(Location.CalculateDistance(position1, position2, DistanceUnits.Kilometers));
}
