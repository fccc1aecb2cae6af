// Stand-in for the pin and map elements of Microsoft.Maui.Controls.Maps (Pin and its tap, MapElement, Polyline).

namespace Microsoft.Maui.Controls.Maps;

public class Pin : Element
{
    public string Label { get; set; }

    public Location Location { get; set; }

    public event EventHandler<PinClickedEventArgs> MarkerClicked;

    /// <summary>What the platform map calls when the pin is tapped.</summary>
    public bool SendMarkerClick()
    {
        var args = new PinClickedEventArgs();
        MarkerClicked?.Invoke(this, args);
        return args.HideInfoWindow;
    }
}

public class PinClickedEventArgs : EventArgs
{
    public bool HideInfoWindow { get; set; }
}

public abstract class MapElement : Element
{
    public Color StrokeColor { get; set; }
}

public class Polyline : MapElement
{
    public IList<Location> Geopath { get; } = new List<Location>();
}
