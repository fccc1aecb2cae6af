/*
 * Defines plain data carriers serialized with MemoryPack, whose source generator fills in each
 * partial class marked MemoryPackable. A DataImportRegionModel nests one RegionModel with a list
 * of DataImportModel objects, each bundling a Service with arrays of its journeys, events and
 * stops. Non-nullable reference properties start as null! so they compile without constructors,
 * meaning they stay null until a caller or the deserializer sets them.
 */
namespace MibeNo;

using MemoryPack;

[MemoryPackable]
public partial class ServiceUpdateViewItem
{
    public int BushubLineId { get; set; }
    public DateTime LastUpdated { get; set; }
}

/// <summary>
/// The last update of each line in a region, compared with DMSData.LineIdUpdates.
/// </summary>
[MemoryPackable]
public partial class ServiceUpdateViewModel
{
    /// <summary>
    /// Items is null on a newly constructed instance; assign it before iterating.
    /// </summary>
    public List<ServiceUpdateViewItem> Items { get; set; } = null!;
}

[MemoryPackable]
public partial class JourneyPatternWaypointRespModel
{
    public int Id { get; set; }
    public string[] Route { get; set; } = null!;
}

[MemoryPackable]
public partial class DataImportRegionModel
{
    public RegionModel Region { get; set; } = null!;
    public List<DataImportModel> Objects { get; set; } = null!;
}

[MemoryPackable]
public partial class DataImportModel
{
    public Service Service { get; set; } = null!;
    public Journey[] Journeys { get; set; } = null!;
    public Event[] Events { get; set; } = null!;
    public Stop[] Stops { get; set; } = null!;
}

[MemoryPackable]
public partial class RegionModel
{
    public int Id { get; set; }
    public string Name { get; set; } = null!;
    public string DisplayName { get; set; } = null!;
    public string Description { get; set; } = null!;
    /// <summary>
    /// Unlike Name, DisplayName and Description, these may legitimately be null.
    /// </summary>
    public string? Country { get; set; }
    public string? ImageMasthead { get; set; }
    public string? Image { get; set; }
    public string? ImageInverse { get; set; }
    public List<RailModel> RailStations { get; set; } = null!;
    public List<DestinationModel> Destinations { get; set; } = null!;
    public bool HasPin { get; set; }
    public DestinationModel Destination { get; set; } = null!;
    public string? Type { get; set; }
    public Location Location { get; set; } = null!;
}

[MemoryPackable]
public partial class RailModel
{
    /// <summary>
    /// Rail stations use a string Id, whereas regions use an int.
    /// </summary>
    public string Id { get; set; } = null!;
    public string Name { get; set; } = null!;
    public string Description { get; set; } = null!;
    public Location Location { get; set; } = null!;
}
