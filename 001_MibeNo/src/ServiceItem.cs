using System.Text.Json.Serialization;
using MemoryPack;

namespace MibeNo;

[MemoryPackable]
public partial class ServiceItem
{
    [MemoryPackConstructor]
    public ServiceItem()
    {
    }

    /// <summary>
    /// Copies the header of the import's service, builds its journey patterns over the shared
    /// stops and dates every departure for today (see DepartureItem).
    /// </summary>
    public ServiceItem(DataImportModel x, Dictionary<string, StopItem> stopsLookup)
    {
        Service s = x.Service;
        BaseService = s;
        Id = s.Id;
        LineName = s.LineName;
        LiveBusServiceId = s.LiveBusServiceId;
        LineId = s.LineId;
        OperatorCode = s.OperatorCode;
        Description = s.Description;
        Origin = s.Origin;
        Destination = s.Destination;
        OperatingPeriodStart = s.OperatingPeriodStart;
        OperatingPeriodEnd = s.OperatingPeriodEnd;
        Mode = s.Mode;
        TicketMachine = s.TicketMachine;
        OperationalDescription = s.OperationalDescription;
        LateMinutes = s.LateMinutes;
        LatenessEmail = s.LatenessEmail;
        TimetablePdf = s.TimetablePdf;
        BookingOptions = s.BookingOptions;

        Journeys = x.Journeys.Select(j => new TripJourney(j, stopsLookup)).ToList();
        Dictionary<int, TripJourney> journeyLookup = Journeys.ToDictionary(j => j.Id);
        Departures = s.Departures.Select(d => new DepartureItem(d, journeyLookup)).ToList();
    }

    /// <summary>
    /// Carries the dated departures only: RichServiceItem, the one caller, copies the header and
    /// the journeys itself.
    /// </summary>
    public ServiceItem(ServiceItem x)
    {
        Departures = x.Departures;
    }

    public Service BaseService { get; set; }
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
    public TicketMachine TicketMachine { get; set; }
    public string OperationalDescription { get; set; }
    public int? LateMinutes { get; set; }
    public string LatenessEmail { get; set; }
    public string? TimetablePdf { get; set; }
    public ServiceBookingOptions BookingOptions { get; set; }
    public List<TripJourney> Journeys { get; set; }
    public List<DepartureItem> Departures { get; set; }

    /// <summary>
    /// One journey pattern per direction, the first of each.
    /// </summary>
    [MemoryPackIgnore, JsonIgnore]
    public List<TripJourney> Directions => Journeys.DistinctBy(j => j.Direction).ToList();
}
