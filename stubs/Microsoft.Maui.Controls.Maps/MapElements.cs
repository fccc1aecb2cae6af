// Stand-in for the pin and map elements of Microsoft.Maui.Controls.Maps (Pin, MapElement, Polyline).

namespace Microsoft.Maui.Controls.Maps;

public class Pin : Element
{
    public string Label { get; set; }

    public Location Location { get; set; }
}

public abstract class MapElement : Element
{
    public Color StrokeColor { get; set; }
}

public class Polyline : MapElement
{
    public IList<Location> Geopath { get; } = new List<Location>();
}
