/*
 * A service's MemoryPack booking settings; its single hours value may be null.
 */
using MemoryPack;

namespace MibeNo;

[MemoryPackable]
public partial class ServiceBookingOptions
{
    public int? HoursBeforeBookingAdvance { get; set; }
}
