/*
 * Holds plain data records for geofences, media references, route endpoints and stops, all marked
 * for MemoryPack's source generator, which is why each class is partial so the generated
 * serialization code can join it.
 */
using MemoryPack;

namespace MibeNo
{
    [MemoryPackable]
    public partial class Geofence
    {
        public GeofenceEnum Type { get; set; }
        public int Value { get; set; }
    }

    [MemoryPackable]
    public partial class Medium
    {
        public string Language { get; set; }
        public string Id { get; set; }
    }

    [MemoryPackable]
    public partial class From
    {
        public string Id { get; set; }
        public string[] Events { get; set; }
    }

    [MemoryPackable]
    public partial class To
    {
        /// <summary>
        /// To has the same two members as From, in the same order, so both serialize to the same
        /// layout.
        /// </summary>
        public string Id { get; set; }
        public string[] Events { get; set; }
    }

    [MemoryPackable]
    public partial class Stop
    {
        /// <summary>
        /// MemoryPack writes members in declaration order by default, so reordering, inserting or
        /// removing properties changes the binary layout, and data written earlier will no longer
        /// read correctly.
        /// </summary>
        public string Id { get; set; }
        public string AtcoCode { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Each LanguageModel pairs a Language with its own Name, Bearing, Indicator and Locality,
        /// the same text fields Stop has.
        /// </summary>
        public LanguageModel[] Languages { get; set; }
        public Location Location { get; set; }
        public string Bearing { get; set; }
        public string Indicator { get; set; }
        public string Locality { get; set; }
        public string StopType { get; set; }
        public string BusStopType { get; set; }
        public string TimingStatus { get; set; }
    }

    [MemoryPackable]
    public partial class LanguageModel
    {
        public string Language { get; set; }
        public string Name { get; set; }
        public string Bearing { get; set; }
        public string Indicator { get; set; }
        public string Locality { get; set; }
    }
}
