// Stand-in for the pin and map elements of Microsoft.Maui.Controls.Maps (Pin and its tap, MapElement, Polyline).

namespace Microsoft.Maui.Controls.Maps;

public class Pin : Element
{
    public string Label { get; set; }

    public Location Location { get; set; }

    /// <summary>Raised by a tap on the pin; the phone draws no map, so no pin is ever tapped.</summary>
    public event EventHandler<PinClickedEventArgs> MarkerClicked { add { } remove { } }
}

public class PinClickedEventArgs : EventArgs
{
}

public abstract class MapElement : Element
{
    public Color StrokeColor { get; set; }
}

public class Polyline : MapElement
{
    public IList<Location> Geopath { get; } = new List<Location>();
}
