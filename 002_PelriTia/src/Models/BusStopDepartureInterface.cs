namespace PelriTia.Models;

/// <summary>
/// Defines the structure for a bus vehicle departure from a specific stop
/// </summary>
public interface BusStopDepartureInterface
{
    /// <summary>
    /// When the service is expected to depart now
    /// </summary>
    public DateTime? RouteDepartureTime { get; set; }

    /// <summary>
    /// What the end to end travel time for this stop should be.
    /// Based off the normal timetable.
    /// </summary>
    public DateTime ScheduledDepartureTime { get; set; }

    /// <summary>
    /// When the service is expected to depart now
    /// </summary>
    public DateTime DepartureTime { get; set; }

    /// <summary>
    /// The Line Id in the route timetable
    /// </summary>
    public string LineId { get; set; }

    /// <summary>
    /// The Journey Pattern Id ref from the TransXchange
    /// </summary>
    public int JourneyPatternId { get; set; }

    /// <summary>
    /// The Journey Pattern Section Id ref from the TransXchange
    /// </summary>
    public int JourneyPatternSectionId { get; set; }

    /// <summary>
    /// Service number
    /// </summary>
    public string LineName { get; set; }

    /// <summary>
    /// Direction of the service
    /// </summary>
    public int Direction { get; set; }

    /// <summary>
    /// Origin of the service
    /// </summary>
    public string Origin { get; set; }

    /// <summary>
    /// Final destination
    /// </summary>
    public string Destination { get; set; }

    /// <summary>
    /// Next major destination
    /// </summary>
    public string Towards { get; set; }

    /// <summary>
    /// Service notes
    /// </summary>
    public string ServiceDescription { get; set; }

    /// <summary>
    /// Real time location information of this vehicle.
    /// </summary>
    public bool RealTime { get; set; }

    /// <summary>
    /// If the vehicle is running On Time, Early, Late (With or without additional real time info)
    /// </summary>
    public BusTimingStatus RealTimeStatus { get; set; }

    /// <summary>
    /// How early/late the vehicle is
    /// </summary>
    public int? RealTimeMinutes { get; set; }

    /// <summary>
    /// DMS Field: VEHICLE_JOURNEY_ID. Used as the real time reference.
    /// </summary>
    public int VehicleJourneyId { get; set; }
}
