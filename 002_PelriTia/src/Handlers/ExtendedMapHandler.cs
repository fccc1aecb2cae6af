/*
 * Ties one ExtendedMap to at most one MapService. A change of the map's MapService goes through
 * MapMapService, which rehooks PropertyChanged and draws every layer; after that, each service
 * change redraws only the layer it affects. Drawing runs on the main thread and replaces only the
 * handler's own pins and lines, found by their subclass. The _mapService field is the shared
 * state: Redraw and the VisibleRegion entry read it, and DisconnectHandler clears it so nothing
 * draws once the view is gone.
 */
using System.ComponentModel;
using System.Globalization;
using CommunityToolkit.Mvvm.Messaging;
using MibeNo;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps.Handlers;
using PelriTia.Controls;
using PelriTia.Services;
using static PelriTia.Controls.ExtendedMap;
using static PelriTia.Models.WeakReferenceMessages;
using Location = Microsoft.Maui.Devices.Sensors.Location;

namespace PelriTia.Handlers;

/// <summary>
/// Draws the map service's vehicles, nearby stops and route on an ExtendedMap, sends pin taps as
/// messages, reports the shown region to the service and moves to the region it enforces.
/// </summary>
public class ExtendedMapHandler : MapHandler
{
    /// <summary>
    /// Built on the base Mapper, so the standard map properties keep mapping; while no service is
    /// set, the VisibleRegion entry does nothing.
    /// </summary>
    public static IPropertyMapper<ExtendedMap, ExtendedMapHandler> ExtendedMapper = new PropertyMapper<ExtendedMap, ExtendedMapHandler>(Mapper)
    {
        [nameof(ExtendedMap.MapService)] = MapMapService,
        [nameof(ExtendedMap.VisibleRegion)] = (handler, map) => handler._mapService?.SetVisibleRegion(map.VisibleRegion),
    };

    MapService? _mapService;

    public ExtendedMapHandler() : base(ExtendedMapper)
    {
    }

    ExtendedMap Map => (ExtendedMap)VirtualView;

    static void MapMapService(ExtendedMapHandler handler, ExtendedMap map)
    {
        // Listen runs even for a null service, so setting MapService to null still unhooks the old
        // one.
        handler.Listen(map.MapService);
        if (map.MapService is { } service)
        {
            // The new service is given the region already shown, since the VisibleRegion entry
            // reaches only the service held when the region changes.
            service.SetVisibleRegion(map.VisibleRegion);
            handler.Redraw(null);
        }
    }

    void Listen(MapService? service)
    {
        // Unhooking before the swap keeps a replaced service from redrawing this map.
        if (_mapService != null)
            _mapService.PropertyChanged -= OnMapServicePropertyChanged;
        _mapService = service;
        if (_mapService != null)
            _mapService.PropertyChanged += OnMapServicePropertyChanged;
    }

    protected override void DisconnectHandler(object platformView)
    {
        // Unhooks first, so the service's event no longer keeps this handler alive or posts
        // redraws for a detached view.
        Listen(null);
        base.DisconnectHandler(platformView);
    }

    void OnMapServicePropertyChanged(object? sender, PropertyChangedEventArgs e) => Redraw(e.PropertyName);

    /// <summary>
    /// Redraws what the changed property shows; null redraws everything.
    /// </summary>
    void Redraw(string? propertyName) => MainThread.BeginInvokeOnMainThread(() =>
    {
        // Read inside the posted action: a disconnect between posting and running leaves
        // _mapService null, and nothing is drawn.
        if (_mapService is not { } service)
            return;

        // A null EnforceRegion moves nothing, so clearing it leaves the map where it is.
        if (propertyName is null or nameof(IMapService.EnforceRegion) && service.EnforceRegion is { } region)
            Map.MoveToRegion(region);
        if (propertyName is null or nameof(IMapService.Vehicles))
            DrawVehicles(service);
        if (propertyName is null or nameof(IMapService.NearbyStops))
            DrawStops(service);
        if (propertyName is null or nameof(IMapService.CurrentRoutes) or nameof(IMapService.CurrentRoute) or nameof(IMapService.CurrentDeparture))
            DrawRoute(service);
    });

    void DrawVehicles(MapService service)
    {
        RemovePins<VehiclePin>();
        foreach (var bus in service.Vehicles)
        {
            // A bearing that does not parse as an invariant-culture number, such as an empty
            // string, is passed as -1.
            var pin = new VehiclePin
            {
                Label = bus.CurrentJourney?.PublishedLineName,
                Location = new Location(bus.Positioning.Latitude, bus.Positioning.Longitude),
                VehicleRef = bus.Vehicle?.Ref,
                LiveBus = bus,
                ImageSource = GetBusImageWithBearing(double.TryParse(bus.Positioning.Bearing, CultureInfo.InvariantCulture, out var bearing) ? bearing : -1),
            };
            // The tap sends the pin's VehicleRef, which is null when the bus has no Vehicle.
            pin.MarkerClicked += (s, e) => WeakReferenceMessenger.Default.Send(new MapVehicleTappedMessage(pin.VehicleRef));
            Map.Pins.Add(pin);
        }
    }

    void DrawStops(MapService service)
    {
        RemovePins<BusStopPin>();
        foreach (var stop in service.NearbyStops ?? [])
        {
            var pin = new BusStopPin
            {
                Label = stop.Name,
                Location = ToLocation(stop.Location),
                Atcocode = stop.AtcoCode,
                LocalityIndicatorOrBearing = stop.LocalityIndicatorOrBearing,
            };
            pin.MarkerClicked += (s, e) => WeakReferenceMessenger.Default.Send(new MapBusStopTappedMessage(pin.Atcocode));
            Map.Pins.Add(pin);
        }
    }

    /// <summary>
    /// The selected trip, else the selected pattern: its line and a pin for each stop. A tracked
    /// trip's line is split into the part travelled (grey) and the part to come.
    /// </summary>
    void DrawRoute(MapService service)
    {
        RemovePins<JourneyPin>();
        // ToList copies the lines first, because removing from a collection while enumerating it
        // throws.
        foreach (var line in Map.MapElements.OfType<RouteLine>().ToList())
            Map.MapElements.Remove(line);

        // CurrentRoute reads the list CurrentRoutes leaves, so CurrentRoutes goes first.
        _ = service.CurrentRoutes;
        var departure = service.CurrentDeparture;
        TripJourney? route = departure ?? service.CurrentRoute;
        if (route == null)
            return;

        // The whole Code string is the style key, so "12,12A" is looked up as it stands; a missing
        // service or ticket machine uses "default".
        var color = service.GetServiceStyle(service.CurrentService?.TicketMachine?.Code ?? "default").ColorAsColor;
        // Two progress parts give two lines, i = 0 in grey and i = 1 in the service colour. Any
        // other count, or a pattern with no trip, gives a single line of route.Route in the
        // service colour, and a null Route gives an empty line.
        var parts = departure?.RouteProgress is { Count: 2 } progress ? progress : [route.Route ?? []];
        for (int i = 0; i < parts.Count; i++)
        {
            var line = new RouteLine { JourneyId = route.Id, StrokeColor = i < parts.Count - 1 ? Colors.Grey : color };
            // Each point is "latitude,longitude". An entry without exactly one comma is skipped,
            // and invariant parsing reads "51.5,-0.1" the same in any phone locale.
            foreach (var point in parts[i].Select(p => p.Split(',')).Where(p => p.Length == 2))
                line.Geopath.Add(new Location(double.Parse(point[0], CultureInfo.InvariantCulture), double.Parse(point[1], CultureInfo.InvariantCulture)));
            Map.MapElements.Add(line);
        }

        // With one item the pin is Start, because i == 0 is tested first; with two items they are
        // Start and End.
        for (int i = 0; i < route.Items.Count; i++)
        {
            var stop = route.Items[i].Stop;
            var pin = new JourneyPin
            {
                Label = stop.Name,
                Location = ToLocation(stop.Location),
                Atcocode = stop.AtcoCode,
                SubType = i == 0 ? JourneyPinType.Start : i == route.Items.Count - 1 ? JourneyPinType.End : JourneyPinType.Middle,
            };
            pin.MarkerClicked += (s, e) => WeakReferenceMessenger.Default.Send(new MapBusStopTappedMessage(pin.Atcocode));
            Map.Pins.Add(pin);
        }
    }

    void RemovePins<T>() where T : Pin
    {
        foreach (var pin in Map.Pins.OfType<T>().ToList())
            Map.Pins.Remove(pin);
    }

    static Location ToLocation(MibeNo.Location location) => new(location.Latitude, location.Longitude);
}
