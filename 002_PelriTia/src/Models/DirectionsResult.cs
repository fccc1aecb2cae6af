/*
 * Models a directions reply as a tree: routes hold legs, legs hold steps, and a step can hold
 * further steps through its own steps array, so code that walks a route must recurse to reach
 * every step. Transit steps add transit_details with the stops, times, line, agencies and vehicle.
 * Distances, durations and times each pair a display text with an integer value. Apart from
 * Line.agency and the IsUnfiltered initializer, these types only carry data.
 */
using PelriTia.Helpers;
using System;
using System.Linq;

namespace PelriTia.Models
{
    /// <summary>
    /// IsUnfiltered is the app's own flag: it stays true unless the operator filter kept only
    /// some routes.
    /// </summary>
    public class DirectionsRequestRespModel
    {
        public string status { get; set; }
        public object[] geocoded_waypoints { get; set; }
        public Route[] routes { get; set; }
        /// <summary>
        /// A reply whose JSON has no IsUnfiltered key keeps this initializer's true.
        /// </summary>
        public bool IsUnfiltered { get; set; } = true;
    }

    public class Route
    {
        public Bounds bounds { get; set; }
        public string copyrights { get; set; }
        public Leg[] legs { get; set; }
        public Overview_Polyline overview_polyline { get; set; }
        public string summary { get; set; }
        public string[] warnings { get; set; }
    }

    public class Transit_Details
    {
        public Arrival_Stop arrival_stop { get; set; }
        public G_Time arrival_time { get; set; }
        public Departure_Stop departure_stop { get; set; }
        public G_Time departure_time { get; set; }
        public string headsign { get; set; }
        public Line line { get; set; }
        public int num_stops { get; set; }
    }

    public class Agency
    {
        public string name { get; set; }
        public string phone { get; set; }
        public string url { get; set; }
    }

    public class GoogleVehicle
    {
        public string icon { get; set; }
        public string local_icon { get; set; }
        public string name { get; set; }
        public string type { get; set; }
    }

    /// <summary>
    /// Northeast and Southwest have identical members but are distinct types, so one corner cannot
    /// be passed where the other is expected.
    /// </summary>
    public class Bounds
    {
        public Northeast northeast { get; set; }
        public Southwest southwest { get; set; }
    }

    public class Northeast
    {
        /// <summary>
        /// float keeps about seven significant digits, so a latitude such as 53.800123 is held only
        /// to roughly five decimal places; G_Location has the same limit.
        /// </summary>
        public float lat { get; set; }
        public float lng { get; set; }
    }

    public class Southwest
    {
        public float lat { get; set; }
        public float lng { get; set; }
    }
    public class Overview_Polyline
    {
        public string points { get; set; }
    }

    public class Leg
    {
        public G_Time arrival_time { get; set; }
        public G_Time departure_time { get; set; }
        /// <summary>
        /// DateTime is a value type, so a leg whose data lacks this field holds DateTime.MinValue
        /// rather than null, and the flag beside it stays false.
        /// </summary>
        public DateTime departure_date { get; set; }
        public bool departure_date_is_different { get; set; }
        public G_Distance distance { get; set; }
        public Duration duration { get; set; }
        public Duration duration_in_traffic { get; set; }
        public string end_address { get; set; }
        public G_Location end_location { get; set; }
        public string start_address { get; set; }
        public G_Location start_location { get; set; }
        public Step[] steps { get; set; }
        public object[] traffic_speed_entry { get; set; }
        public object[] via_waypoint { get; set; }
    }

    public class G_Time
    {
        public string text { get; set; }
        public string time_zone { get; set; }
        /// <summary>
        /// value is an int, so a field missing from the data reads as 0 rather than absent;
        /// Duration and G_Distance behave the same way.
        /// </summary>
        public int value { get; set; }
    }

    public class Duration
    {
        public string text { get; set; }
        public int value { get; set; }
    }

    public class Step
    {
        public G_Distance distance { get; set; }
        public Duration duration { get; set; }
        public G_Location end_location { get; set; }
        public string html_instructions { get; set; }
        public Step_Polyline polyline { get; set; }
        public G_Location start_location { get; set; }
        public Transit_Details transit_details { get; set; }
        public string travel_mode { get; set; }
        /// <summary>
        /// Sub-steps use the same Step type, so a sub-step can have steps of its own; the array
        /// stays null when the data has no steps key.
        /// </summary>
        public Step[] steps { get; set; }
        public string maneuver { get; set; }
        public bool IsLast { get; set; }
    }

    public class G_Distance
    {
        public string text { get; set; }
        public int value { get; set; }
    }

    public class Step_Polyline
    {
        public string points { get; set; }
    }


    public class Arrival_Stop
    {
        public G_Location location { get; set; }
        public string name { get; set; }
    }


    public class G_Location
    {
        public float lat { get; set; }
        public float lng { get; set; }
    }

    public class Departure_Stop
    {
        public G_Location location { get; set; }
        public string name { get; set; }
    }

    public class Line
    {
        public Agency[] agencies { get; set; }
        /// <summary>
        /// Reads the first entry of agencies on every access: an empty array gives null, and
        /// agencies must not be null because FirstOrDefault throws on a null source. Having no
        /// setter, it is not filled from JSON.
        /// </summary>
        public Agency agency => agencies.FirstOrDefault();
        public string name { get; set; }
        public string short_name { get; set; }
        public GoogleVehicle vehicle { get; set; }
        public string color { get; set; }
        public string text_color { get; set; }
    }
}
