using PelriTia.Models;

namespace PelriTia.Views.Region
{
    /// <summary>
    /// A region as the region list shows it; the copy constructor rewrites the image addresses.
    /// </summary>
    public class RegionItemViewModel : RegionModel
    {
        public RegionItemViewModel(RegionModel r) : base(r) { }
    }
}
