using PelriTia.Helpers;
using PelriTia.Resources.StringResources;

namespace PelriTia.Models;

/// <summary>
/// LineId is a string here, while BusStopDepartureServiceModel stores it as an int.
/// </summary>
public class BusStopDepartureItemModel : BusStopDepartureInterface
{
    /// <summary>
    /// Only RouteDepartureTime is nullable; the other times are always present and default to
    /// DateTime.MinValue when they are not set.
    /// </summary>
    public DateTime? RouteDepartureTime { get; set; }
    public DateTime ScheduledDepartureTime { get; set; }
    public DateTime DepartureTime { get; set; }
    public DateTime ArrivalTime { get; set; }
    public string LineId { get; set; }
    public int JourneyPatternId { get; set; }
    public int JourneyPatternSectionId { get; set; }
    public string LineName { get; set; }
    public int Direction { get; set; }
    public string? Origin { get; set; }
    public string? Destination { get; set; }
    public string Towards { get; set; }
    public string? ServiceDescription { get; set; }
    public bool RealTime { get; set; }
    public BusTimingStatus RealTimeStatus { get; set; }
    /// <summary>
    /// The time in minutes a bus is before or behind schedule.
    /// Negative numbers for behind, positive for early and 0 for on time.
    /// </summary>
    public int? RealTimeMinutes { get; set; }
    public int VehicleJourneyId { get; set; }
    public BookingDisplayItemModel BookingOptions { get; set; }
    public BusStopModelWithDepartureTimes Pickup { get; set; }
    public BusStopModelWithDepartureTimes DropOff { get; set; }

    // What the departure row shows, read from the live status.
    public bool IsCancelled => RealTimeStatus == BusTimingStatus.Cancelled;
    public bool IsOnSchedule => DepartureTime == ScheduledDepartureTime;
    public string EstimatedStr => RealTimeStatus switch
    {
        BusTimingStatus.OnTime => AppResources.BusTimingStatusOnTime,
        BusTimingStatus.Late => AppResources.BusTimingStatusLate,
        BusTimingStatus.Early => AppResources.BusTimingStatusEarly,
        _ => AppResources.BusTimingStatusNotAvailable,
    };
}
