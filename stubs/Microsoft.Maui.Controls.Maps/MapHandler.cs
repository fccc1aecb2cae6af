// Stand-in for Microsoft.Maui.Maps.Handlers.MapHandler (package Microsoft.Maui.Controls.Maps): the handler a map handler derives from.
using Microsoft.Maui.Handlers;
using Map = Microsoft.Maui.Controls.Maps.Map;

namespace Microsoft.Maui.Maps.Handlers;

/// <summary>No platform map view exists here; the handler works on its <see cref="Map"/>.</summary>
public class MapHandler : ViewHandler<Map, object>
{
    public static IPropertyMapper<Map, MapHandler> Mapper = new PropertyMapper<Map, MapHandler>(ViewMapper);

    public MapHandler() : base(Mapper)
    {
    }

    public MapHandler(IPropertyMapper mapper) : base(mapper ?? Mapper)
    {
    }

    protected override object CreatePlatformView() => new();
}
