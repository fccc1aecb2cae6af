using PelriTia.Helpers;
using System.ComponentModel.DataAnnotations;

namespace PelriTia.Models
{
    public class BusStopDepartureBookingItemModel
    {
        public string? Id { get; set; }
        public BusStopDepartureServiceModel Service { get; set; }
        public BookingDisplayItemModel BookingOptions { get; set; }
        public List<BusStopModelWithDepartureTimes> Stops { get; set; }
        public VehicleEngineItemModel? Engine { get; set; }
        public VehicleFeatureItemModel? Features { get; set; }
        public Fares? Fares { get; set; }
        /// <summary>
        /// Pickup, DropOff and their Timings must be set before this is read, because they are
        /// dereferenced without null checks.
        /// </summary>
        public TimeSpan? JourneyTime {
            get
            {
                // Returns null when the drop-off arrival time or the pickup departure time is
                // missing; a 09:10 departure and a 09:55 arrival give 45 minutes.
                if (DropOff.Timings.ArrivalTime is not DateTime arrivalTime ||
                Pickup.Timings.DepartureTime is not DateTime departureTime)
                {
                    return null;
                }

                return arrivalTime - departureTime;
            }
        }
        public BusStopModelWithDepartureTimes Pickup { get; set; }
        public BusStopModelWithDepartureTimes DropOff { get; set; }
        /// <summary>
        /// Missing Capacity or Bookings count as 0, so when neither is given the result is 0, and
        /// overbooking gives a negative number; Capacity 40 with Bookings 43 gives -3.
        /// </summary>
        public int AvailableSeats => this.BookingOptions.Capacity.GetValueOrDefault() - this.BookingOptions.Bookings.GetValueOrDefault();
        /// <summary>
        /// Limited takes priority over Full; a null IsFull counts as false; zero or negative seats
        /// with neither flag set gives Unknown instead of Full. For example, Capacity 10 with
        /// Bookings 10 and no flags gives Unknown.
        /// </summary>
        public AvailabilityStatus AvailabilityStatus =>
            this.AvailableSeats <= 0 || this.BookingOptions.Limited || (this.BookingOptions.IsFull ?? false)
                ? (this.BookingOptions.Limited ? AvailabilityStatus.Limited : (this.BookingOptions.IsFull ?? false ? AvailabilityStatus.Full : AvailabilityStatus.Unknown))
                : AvailabilityStatus.Available;
    }

    public class BusStopDepartureServiceModel
    {
        public int LineId { get; set; }
        public int JourneyPatternId { get; set; }
        public int JourneyPatternSectionId { get; set; }
        public int VehicleJourneyId { get; set; }
        public string Name { get; set; }
        public int Direction { get; set; }
        public string? Origin { get; set; }
        public string? Destination { get; set; }
        public string Towards { get; set; }
        public string? Description { get; set; }
        public DateTime RouteDepartureTime { get; set; }
    }
    public class BookingDisplayItemModel
    {
        public bool? IsFull { get; set; }
        public int? Capacity { get; set; }
        public int? Bookings { get; set; }
        public bool Limited { get; set; }
        public string Message { get; set; }
    }
    public class VehicleEngineItemModel
    {
        public bool? Euro6Engine { get; set; }
        public bool? ZeroEmissions { get; set; }
    }
    public class Fares
    {
        public string? OnlineFare { get; set; }
        public FarePriceItemsModel Total { get; set; }
        public List<FarePriceItemsWithPassengerTypeModel> Items { get; set; }
        public string? Status { get; set; }
        public string? DocumentId { get; set; }
        public FareTripConfigurationItemModel TripConfiguration { get; set; }
    }
    public class FarePriceItemsModel
    {
        /// <summary>
        /// Amount is a float while cart costs are decimal, so converting between them can change
        /// the value by rounding.
        /// </summary>
        public float Amount { get; set; }

        public string DisplayAmount { get; set; }
    }
    public class FarePriceItemsWithPassengerTypeModel : FarePriceItemsModel
    {
        public string Id { get; set; }
        public string? PassengerType { get; set; }
        public bool IdRequired { get; set; }
        public int Quantity { get; set; }

        /// <summary>
        /// Total for this pricing item
        /// </summary>
        public FarePriceItemsModel Total { get; set; }
    }
    public class BusStopModelWithDepartureTimes
    {
        public BusStopTimingsModel Timings { get; set; }
        public string? AtcoCode { get; set; }
        public string? NaptanCode { get; set; }
        public string Name { get; set; }
        public string Locality { get; set; }
        public string Bearing { get; set; }
        public string Indicator { get; set; }
        public string BusStopType { get; set; }
        public string? StopType { get; set; }
        public LatitudeLongitude Location { get; set; }
        public List<LanguagesModel> Languages { get; set; }
    }
    public class BusStopTimingsModel
    {
        public DateTime? DepartureTime { get; set; }
        public DateTime? ArrivalTime { get; set; }
        /// <summary>
        /// RealTime reuses the same timing shape, so it holds its own departure and arrival times,
        /// and in turn its own nested RealTime.
        /// </summary>
        public RealtimeBusStopTimingsModel RealTime { get; set; }
    }
    public class RealtimeBusStopTimingsModel : BusStopTimingsModel
    {
        public BusTimingStatus Status { get; set; }
        public int? EstimatedMinutesDifference { get; set; }
    }
    public class BusStopBasicModel
    {
        /// <summary>
        /// Common name for the stop
        /// </summary>
        [Required]
        public string? Name { get; set; }
        /// <summary>
        /// Area of main demographic presence for a town site area
        /// </summary>
        public string? Locality { get; set; }
        /// <summary>
        /// geographic bearing/ direction
        /// </summary>
        public string? Bearing { get; set; }
        /// <summary>
        /// Defines subplace items
        /// </summary>
        public string? Indicator { get; set; }
        public string? TimingStatus { get; set; }
        /// <summary>
        /// Defines the bus stop type
        /// </summary>
        public string? BusStopType { get; set; }
        /// <summary>
        /// Defines if this stop is a type of stop
        /// </summary>
        public string? StopType { get; set; }
    }
    public class LanguagesModel : BusStopBasicModel
    {
        /// <summary>
        /// Language value
        /// </summary>
        [Required]
        public string Language { get; set; }
    }
    public class BusStopModel
    {
        /// <summary>
        /// unique code created for all UK bus stops. See https://data.gov.uk/data/transport/stops/ for more information
        /// </summary>
        public string? AtcoCode { get; set; }
        /// <summary>
        /// A single national database of all bus and tram stops in Great Britain.  Used to make information tables for bus stops, such as naming a bus stop on a timetable.
        /// </summary>
        public string? NaptanCode { get; set; }
        /// <summary>
        /// Common name for the stop
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Area of main demographic presence for a town site area
        /// </summary>
        public string? Locality { get; set; }
        /// <summary>
        /// geographic bearing/ direction
        /// </summary>
        public string? Bearing { get; set; }
        /// <summary>
        /// Defins subplace items
        /// </summary>
        public string? Indicator { get; set; }
        /// <summary>
        /// Defines the bus stop type
        /// </summary>
        public string? BusStopType { get; set; }
        /// <summary>
        /// Defines if this stop is a type of stop
        /// </summary>
        public string? StopType { get; set; }
        /// <summary>
        /// Defines a latitude/longitude location object for this bus stop
        /// </summary>
        public LatitudeLongitude Location { get; set; }
        /// <summary>
        /// Defines a list of languages which the bus stop name has been translated to
        /// </summary>
        public List<LanguagesModel>? Languages { get; set; }
    }
}
