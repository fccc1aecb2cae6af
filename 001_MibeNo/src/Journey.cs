/*
 * MemoryPack-serializable journey that holds Items, per-language destination names, a Direction
 * and a route of strings; three of its properties are private.
 */
using MemoryPack;

namespace MibeNo;

[MemoryPackable]
public partial class Journey
{
    public Item[] Items { get; set; }
    public int Id { get; set; }
    private DateTime CreatedDate { get; set; }
    private string Name { get; set; }
    private string Description { get; set; }
    public LanguageDestinationModel[] Languages { get; set; }
    public Direction Direction { get; set; }
    public string[] Route { get; set; }
}
