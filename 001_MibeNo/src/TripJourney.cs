using MemoryPack;

namespace MibeNo;

[MemoryPackable]
public partial class TripJourney
{
    [MemoryPackConstructor]
    public TripJourney()
    {
    }

    public TripJourney(Journey j, Dictionary<string, StopItem> stopsLookup)
    {
        Id = j.Id;
        Direction = j.Direction;
        Route = j.Route;
        // Each item is the link from one stop to the next, so the last stop is named only as the
        // final item's To; it is added with no timing of its own.
        Items = j.Items
            .Select(i => new JourneyItem { Stop = stopsLookup[i.From.Id], TimingInfo = JourneyItemTimingInfo.Convert(i) })
            .Append(new JourneyItem { Stop = stopsLookup[j.Items.Last().To.Id], TimingInfo = new() })
            .ToList();
    }

    public int Id { get; set; }
    public Direction Direction { get; set; }
    public string[] Route { get; set; }
    public List<JourneyItem> Items { get; set; }
}
