/*
 * Builds a MemoryPack-serializable stop record from a Stop, preferring the en-GB language entry's
 * name, bearing, indicator and locality where one exists, and then deriving a combined locality,
 * indicator or bearing string. A copy constructor duplicates a record field by field, and two
 * methods format location-based keys.
 */
using System.Linq;
using MemoryPack;

namespace MibeNo;

[MemoryPackable]
public partial class StopItem
{
   /// <summary>
   /// MemoryPack uses this parameterless constructor when deserializing.
   /// </summary>
   [MemoryPackConstructor]
   public StopItem() { }

   public StopItem( Stop x )
   {
      Id = x.Id;
      Name = x.Name;
      Location = x.Location;
      Bearing = x.Bearing;
      Indicator = x.Indicator;
      Locality = x.Locality;
      StopType = x.StopType;
      BusStopType = x.BusStopType;
      TimingStatus = x.TimingStatus;

      if ( x.Languages is not null )
      {
         // We can augment our name by finding the information contained in the corresponding language
         LanguageModel? l = x.Languages.FirstOrDefault( l => l.Language == "en-GB" );

         // Each en-GB field replaces the stop's value only when it is non-null, so a partial
         // language entry overrides just the fields it supplies.
         if ( l is not null )
         {
            Name = l.Name ?? x.Name; // Both are the same type
            Bearing = l.Bearing ?? x.Bearing;
            Indicator = l.Indicator ?? x.Indicator;
            Locality = l.Locality ?? x.Locality;
         }
      }

      // This runs after the overrides, so the combined string uses the en-GB values when present.
      LocalityIndicatorOrBearing = StringHelper.LocalityIndicatorOrBearing( Locality, Indicator, Bearing );
   }

   public StopItem( StopItem x ) // Copy Constructor
   {
      Id = x.Id;
      Name = x.Name;
      Location = x.Location;
      Bearing = x.Bearing;
      Indicator = x.Indicator;
      // The stored combined string is copied rather than recomputed from the copied fields.
      LocalityIndicatorOrBearing = x.LocalityIndicatorOrBearing;
      Locality = x.Locality;
      StopType = x.StopType;
      BusStopType = x.BusStopType;
      TimingStatus = x.TimingStatus;
   }

   public string? AtcoCode => Id;

   public string Id { get; set; } = default!;
   public string? Name { get; set; } = default!;
   public Location? Location { get; set; }
   public string? Bearing { get; set; }
   public string? Indicator { get; set; }
   public string? LocalityIndicatorOrBearing { get; set; }
   public string? Locality { get; set; }
   public string? StopType { get; set; }
   public string? BusStopType { get; set; }
   public string? TimingStatus { get; set; }

   public string ApproxBusStopBasedOnNameLocalityLocation() => $"{Name},{Locality},{Location!.Approx( 3 )}";
   /// <summary>
   /// Yields an empty string when Approx returns null.
   /// </summary>
   public string NearbyBusStopBasedOnLocation() => Location!.Approx( 3 ) ?? "";
}
