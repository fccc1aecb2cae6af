/*
 * Serializable record of a destination, holding contact details, an image string and a Location,
 * encoded by MemoryPack through its generated partial code.
 */
using MemoryPack;

namespace MibeNo;

[MemoryPackable]
public partial class DestinationModel
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string Address { get; set; }
    public string Postcode { get; set; }
    public string Town { get; set; }
    public string PhoneNumber { get; set; }
    public string Image { get; set; }
    public Location Location { get; set; }
}
