/*
 * Builds display text for a route pattern from its list of stop records. Names joins stop names,
 * putting a stop's locality in front when the same name recurs at another stop code; Localities
 * joins distinct localities, or falls back to Names when none is set. The copying constructor
 * shares the source's lists and fixes LocalityOrNames and Direction once. JourneyPatternModel
 * gives each stop key strings at several coordinate precisions, and WaypointItemModel turns
 * coordinate strings into doubles.
 */
using System.Collections.Generic;
using PelriTia.Helpers;
using System.Linq;
using System.Globalization;
using SkiaSharp;
using CommunityToolkit.Maui.Views;

namespace PelriTia.Models
{
    public class JourneyPattern
    {
        public JourneyPattern() {
            BusHubRouteRefs = new();
            JourneyPatterns = new();
        }
        /// <summary>
        /// The lists are shared with x, not cloned, so a change through either object shows in
        /// both, while LocalityOrNames and Direction keep the values taken here.
        /// </summary>
        public JourneyPattern(JourneyPattern x, bool useLocalities = false)
        {
            this.BusHubRouteRefs = x.BusHubRouteRefs;
            this.JourneyPatterns = x.JourneyPatterns;
            this.Waypoints = x.Waypoints;
            this.LocalityOrNames = useLocalities ? this.Localities : this.Names;
            // Taken from the first stop only, or Unknown when there are no stops; the
            // parameterless constructor leaves Direction at the enum's default value.
            this.Direction = this.JourneyPatterns.FirstOrDefault()?.Direction ?? DirectionEnum.Unknown;
        }

        public List<int> BusHubRouteRefs { get; set; }
        public List<JourneyPatternModel> JourneyPatterns { get; set; }

        public List<WaypointItemModel> Waypoints { get; set; }
        public string Names
        {
            get
            {
                var names = this.NamesList;
                var names_copy = names.ToList();
                if (names.Distinct().SequenceEqual(names))
                    return string.Join(", ", names);
                // Example: names High St, Park Rd, High St at codes A, B, C with localities X, Y,
                // Z. Each High St finds the other at a different code, giving X High St, Park Rd,
                // Z High St. If both were at code A, no other would be found and the plain name
                // would be kept.
                for (int i = 0; i < names.Count(); i++)
                {
                    var name = names.ElementAt(i);
                    if (names.Count(x => x == name) > 1)
                    {
                        var jp = this.JourneyPatterns.ElementAt(i);
                        var other = this.JourneyPatterns.Find(p => p.Name == jp.Name && p.AtcoCode != jp.AtcoCode);
                        name = other == null ? jp.Name : jp.Locality + " " + jp.Name;
                    }
                    names_copy[i] = name;
                }
                return string.Join(", ", names_copy);
            }
        }
        public string Localities
        {
            get
            {
                var localities = this.LocalitityList.Distinct();
                if (localities.Count() > 0)
                {
                    return string.Join(", ", localities);
                }
                return Names;
            }
        }
        public List<string> NamesList { get
            {
                var names = this.JourneyPatterns.Select(x => x.Name).ToList();
                names.RemoveAll(x => x == null);
                return names;
            } }
        public List<string> LocalitityList { get
            {
                var localities = this.JourneyPatterns.Select(x => x.Locality).ToList();
                localities.RemoveAll(x => x == null);
                return localities;
            } }

        public string LocalityOrNames { get; set; }
        public DirectionEnum Direction { get; }

    }
    public class JourneyPatternIndex: JourneyPattern
    {
        /// <summary>
        /// base(x) takes the default useLocalities of false, so an index wrapper always holds Names
        /// in LocalityOrNames.
        /// </summary>
        public JourneyPatternIndex(int index, JourneyPattern x): base(x){
            Index = index;
        }
        public int Index { get; set; }
    }
    public class JourneyPatternModel
    {
        public string AtcoCode { get; set; }
        public string Name { get; set; }
        public string Locality { get; set; }
        public string Bearing { get; set; }
        public string Indicator { get; set; }
        public LatitudeLongitude Location { get; set; }
        public DirectionEnum Direction { get; set; }
        public string StationCode { get; set; }
        public int? GeoFenceIn { get; set; }
        public int? GeoFenceOut { get; set; }

        /// <summary>
        /// Approx cuts each coordinate string by character count, not by rounding: with Location
        /// 53.80012, -1.54910 this gives Name,Locality,53.8,-1.5, length 6 below gives
        /// 53.800,-1.549 and length 3 gives 53.,-1.. Location must be set, or each of these three
        /// methods throws.
        /// </summary>
        public string ApproxOppositeBusStopCodeAndSelf()
        {
            return $"{this.Name},{this.Locality},{this.Location.Approx(4)}";
        }
        public string ApproxOppositeBusStopCodeExcludeSelf()
        {
            return $"{this.Name},{this.Locality},{this.Location.Approx(6)}";
        }

        public string BusStopNameLocality()
        {
            return this.Name + "," + this.Locality;
        }
        public string LocalSmallBusStopCode()
        {
            return $"{this.Name},{this.Locality},{this.Location.Approx(3)}";
        }
        /// <summary>
        /// Empty whenever Name is empty, even if Locality is set; otherwise Locality, Name with an
        /// empty locality dropped, so Town and Park Row give Town, Park Row, and an indicator of
        /// Stop B below makes it Town, Park Row (Stop B).
        /// </summary>
        public string FullName { 
            get {
                if(string.IsNullOrEmpty(this.Name))
                    return string.Empty;

                var parts = new List<string> { this.Locality, this.Name }.Where(x => !string.IsNullOrEmpty(x)).ToArray();
                return string.Join(", ", parts);
            } 
        }

        public string LocalityIndicatorOrBearing => StringHelper.LocalityIndicatorOrBearing(Locality, Indicator, Bearing);
        public string FullNameWithIndicator { 
            get{
                if (!string.IsNullOrEmpty(this.Indicator))
                    return $"{FullName} ({Indicator})";
                return FullName;
            }            
        }

        public string StopType { get; set; }
        public string BusStopType { get; set; }
        public string TimingStatus { get; set; }
    }

    public class WaypointItemModel
    {
        public WaypointItemModel() { }
        public WaypointItemModel(string latitude, string longitude)
        {
            // TryParse uses the invariant culture, so "53.8" parses the same whatever the
            // device's decimal separator.
            double.TryParse(latitude, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var lat);
            double.TryParse(longitude, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var lng);
            // A failed parse leaves the out value at 0 and the result is not checked, so
            // unreadable input becomes 0, 0 instead of an error; AllowThousands also lets 1,053.8
            // parse as 1053.8.
            this.Latitude = lat;
            this.Longitude = lng;
        }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
