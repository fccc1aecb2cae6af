/*
 * Extends the MAUI map with a bindable MapService property and pin and polyline subclasses that
 * carry extra data, such as a stop code or a vehicle reference. It also adds static placement
 * helpers. One picks a directional bus image name from a bearing. Another builds a span that
 * bounds a set of locations, and a third enlarges a span about its centre. Chaining the last two
 * frames the points with a margin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;
using Microsoft.Maui;
using Microsoft.Maui.Devices.Sensors;
using PelriTia.Models;
using PelriTia.Services;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using SkiaSharp;
using MemoryPack;
using static PelriTia.Controls.ExtendedMap;
using Microsoft.Maui.Controls.Xaml.Diagnostics;


namespace PelriTia.Controls;

public class ExtendedMap : Microsoft.Maui.Controls.Maps.Map
{
    /// <summary>
    /// Registered one-way with a null default, so a map that is never bound has a null MapService.
    /// </summary>
    public static readonly BindableProperty MapServiceProperty =
        BindableProperty.Create(nameof(MapService), typeof(MapService), typeof(ExtendedMap), null, BindingMode.OneWay, null, MapServicePropertyChanged);

    public MapService MapService
    {
        get => (MapService)GetValue(MapServiceProperty);
        set => SetValue(MapServiceProperty, value);
    }

    private static void MapServicePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    public class ImagePin : Microsoft.Maui.Controls.Maps.Pin
    {
        public ImageSource ImageSource { get; set; }
    }

    public class VehiclePin : ImagePin
    {
        public string VehicleRef { get; set; }

        /// <summary>
        /// These setters are internal, so only code in this assembly can assign the live update and
        /// the label bitmap.
        /// </summary>
        public LiveBusLocationUpdateModel LiveBus { get; internal set; }
        public SKBitmap LabelImage { get; internal set; }
    }

    public class JourneyPin : ImagePin
    {
        public string Atcocode { get; set; }

        public JourneyPinType SubType { get; set; }
    }

    public class BusStopPin : ImagePin
    {
        public string Atcocode { get; set; }

        public string LocalityIndicatorOrBearing { get; set; }

        public BusStopPinType SubType { get; set; }
    }

    public class RouteLine : Microsoft.Maui.Controls.Maps.Polyline
    {
        public int JourneyId { get; set; }
    }

    public enum BusStopPinType
    {
        Single,
        Many
    }

    public enum JourneyPinType
    {
        Start,
        End,
        Middle
    }

    public ExtendedMap() : base(MapSpan.FromCenterAndRadius(new Location(53, -5), Distance.FromKilometers(200))) { }

    /// <summary>
    /// Maps a bearing in degrees to one of eight image names in 45-degree sectors centred on each
    /// direction. Later checks overwrite earlier ones, so the last threshold passed wins. For
    /// example, 100 passes 67 but not 112 and gives bus-e-small, and 350 passes 337 and wraps back
    /// to bus-n-small. Exactly 22 still gives north, and any negative bearing keeps
    /// bus-stationary-small.
    /// </summary>
    public static string GetBusImageWithBearing(double bearing)
    {
        string imageText = "bus-stationary-small";

        if (bearing >= 0)
            imageText = "bus-n-small";

        if (bearing > 22)
            imageText = "bus-ne-small";

        if (bearing > 67)
            imageText = "bus-e-small";

        if (bearing > 112)
            imageText = "bus-se-small";

        if (bearing > 157)
            imageText = "bus-s-small";

        if (bearing > 202)
            imageText = "bus-sw-small";

        if (bearing > 247)
            imageText = "bus-w-small";

        if (bearing > 292)
            imageText = "bus-nw-small";

        if (bearing > 337)
            imageText = "bus-n-small";

        return imageText;
    }

    /// <summary>
    /// Takes the bounding box of the locations and centres a span on it, with the box's height and
    /// width as extents. For example, (50, -2) and (52, 0) give centre (51, -1) and 2 degrees each
    /// way. A single point gives zero extents.
    /// </summary>
    public static MapSpan MapSpanFromLocations(IEnumerable<Location> positions)
    {
        double minLatitude = double.MaxValue;
        double minLongitude = double.MaxValue;
        double maxLatitude = double.MinValue;
        double maxLongitude = double.MinValue;

        foreach (var position in positions)
        {
            minLatitude = Math.Min(minLatitude, position.Latitude);
            minLongitude = Math.Min(minLongitude, position.Longitude);
            maxLatitude = Math.Max(maxLatitude, position.Latitude);
            maxLongitude = Math.Max(maxLongitude, position.Longitude);
        }

        return new MapSpan(new Location((minLatitude + maxLatitude) / 2, (minLongitude + maxLongitude) / 2), maxLatitude - minLatitude, maxLongitude - minLongitude);
    }

    /// <summary>
    /// Scales both extents by 1 + paddingFactor about the same centre, so the default 0.5 turns a
    /// 2-degree span into 3 degrees.
    /// </summary>
    public static MapSpan ExpandMapSpan(MapSpan original, double paddingFactor = 0.5)
    {
        double expandedLatitude = original.LatitudeDegrees * (1 + paddingFactor);
        double expandedLongitude = original.LongitudeDegrees * (1 + paddingFactor);

        return new MapSpan(original.Center, expandedLatitude, expandedLongitude);
    }
}
