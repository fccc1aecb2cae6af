/*
 * Holds a journey item's timing and wait durations, each paired with its unit, in
 * MemoryPack-serializable form; Convert builds one from an Item.
 */
using System.Text.Json.Serialization;
using MemoryPack;

namespace MibeNo;

[MemoryPackable]
public partial class JourneyItemTimingInfo
{
   public int Timing { get; set; } = 0;
   public TimingValue TimingUnit { get; set; } = TimingValue.Seconds;
   public int WaitTime { get; set; } = 0;
   public TimingValue WaitTimeUnit { get; set; } = TimingValue.Seconds;

   /// <summary>
   /// Copies all four values unchanged from the Item.
   /// </summary>
   internal static JourneyItemTimingInfo Convert( Item i ) => new ()
   {
      Timing = i.Timing,
      TimingUnit = i.TimingUnit,
      WaitTime = i.WaitTime,
      WaitTimeUnit = i.WaitTimeUnit
   };
}
