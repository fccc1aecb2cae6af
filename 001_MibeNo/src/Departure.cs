using MemoryPack;

namespace MibeNo;

/// <summary>
/// A raw departure: only the time of day of DepartureTime is used, and Journey is the id of the
/// journey pattern it runs.
/// </summary>
[MemoryPackable]
public partial class Departure
{
    public string Id { get; set; }
    public int? BookingCapacity { get; set; }
    public DateTime DepartureTime { get; set; }
    public int Journey { get; set; }
    public JourneyDaysEnum[] Days { get; set; }
    public string JourneyCode { get; set; }
}
