using MemoryPack;

namespace MibeNo
{
   /// <summary> Defines a geographic or political region or area (e.g. the country or county or city)</summary>

   [MemoryPackable]
   public partial class Region : RegionModel
   {
      /// <summary>
      /// Parameterless constructor lets MemoryPack and other callers create an empty region; all
      /// data comes from RegionModel.
      /// </summary>
      public Region() { }
   }
}
