// Stand-in for UseMauiMaps() of package Microsoft.Maui.Controls.Maps.
using Microsoft.Maui.Maps.Handlers;
using Map = Microsoft.Maui.Controls.Maps.Map;

namespace Microsoft.Maui.Controls.Hosting;

public static class AppHostBuilderExtensions
{
    /// <summary>Registers the handler of the plain map; a derived map registers its own.</summary>
    public static MauiAppBuilder UseMauiMaps(this MauiAppBuilder builder) =>
        builder.ConfigureMauiHandlers(handlers => handlers.AddHandler<Map, MapHandler>());
}
