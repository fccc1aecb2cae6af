/*
 * A MemoryPack-serializable data holder with no logic of its own, whose nullable fields may be
 * absent for a service.
 */
using MemoryPack;

namespace MibeNo;

/// <summary>
/// The raw service header of one import object; ServiceItem copies its fields and builds its
/// departures from Departures.
/// </summary>
[MemoryPackable]
public partial class Service
{
    public int Id { get; set; }
    public string LineName { get; set; }
    public int? LiveBusServiceId { get; set; }
    public int LineId { get; set; }
    public string OperatorCode { get; set; }
    public string Description { get; set; }
    public string Origin { get; set; }
    public string Destination { get; set; }
    public DateTime OperatingPeriodStart { get; set; }
    public DateTime? OperatingPeriodEnd { get; set; }
    public string Mode { get; set; }
    /// <summary>
    /// Its Code may list several codes separated by commas, which TicketMachine.Strings splits.
    /// </summary>
    public TicketMachine TicketMachine { get; set; }
    public string OperationalDescription { get; set; }
    public int? LateMinutes { get; set; }
    public string LatenessEmail { get; set; }
    public string? TimetablePdf { get; set; }
    public ServiceBookingOptions BookingOptions { get; set; }
    /// <summary>
    /// ServiceItem does not copy this field; it stays reachable through ServiceItem.BaseService.
    /// </summary>
    public DateTime UpdatedDate { get; set; }
    /// <summary>
    /// Each departure's Journey is resolved by ServiceItem through a lookup of the TripJourneys
    /// built from the same import.
    /// </summary>
    public Departure[] Departures { get; set; }
}
