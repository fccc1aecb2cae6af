// Stand-in for Microsoft.Maui.Controls.Maps.Map (package Microsoft.Maui.Controls.Maps): a view that keeps its pins, lines and shown region.
using System.Collections.ObjectModel;
using Microsoft.Maui.Maps;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2021/maui/maps", "Microsoft.Maui.Controls.Maps")]

namespace Microsoft.Maui.Controls.Maps;

public class Map : View
{
    MapSpan visibleRegion;

    public Map(MapSpan region) => MoveToRegion(region);

    public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

    public IList<MapElement> MapElements { get; } = new ObservableCollection<MapElement>();

    /// <summary>The region the map shows; without a platform map it is the region last moved to.</summary>
    public MapSpan VisibleRegion
    {
        get => visibleRegion;
        private set
        {
            visibleRegion = value;
            OnPropertyChanged();
        }
    }

    public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan;
}
