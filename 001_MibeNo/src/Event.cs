/*
 * MemoryPack-serializable event with tags, media, a geofence and a priority, identified by a
 * string Id and a creation time.
 */
using MemoryPack;

namespace MibeNo;

[MemoryPackable]
public partial class Event
{
    public string Name { get; set; }
    public string[] Tags { get; set; }
    public Medium[] Media { get; set; }
    public Geofence Geofence { get; set; }
    public string Id { get; set; }
    public DateTime CreatedDate { get; set; }
    public Priority Priority { get; set; }
}
