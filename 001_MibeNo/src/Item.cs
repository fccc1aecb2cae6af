/*
 * MemoryPack-serializable step from a From to a To, where each duration number is paired with its
 * own TimingValue unit.
 */
using MemoryPack;

namespace MibeNo;

[MemoryPackable]
public partial class Item
{
    public From From { get; set; }
    public To To { get; set; }
    public int Timing { get; set; }
    public TimingValue TimingUnit { get; set; }
    public int WaitTime { get; set; }
    public TimingValue WaitTimeUnit { get; set; }
    public string Id { get; set; }
    public DateTime CreatedDate { get; set; }
}
