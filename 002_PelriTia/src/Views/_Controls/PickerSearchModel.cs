/*
 * Holds one picker entry: SearchString drives filtering, Group buckets entries, and IsHighlighted
 * marks the entry to scroll to.
 */
namespace PelriTia.Views._Controls;

public class PickerSearchModel
{
    public string Id { get; set; }
    public object Value { get; set; }
    public string DisplayName { get; set; }
    public string Description { get; set; }
    public string SearchString { get; set; }
    public string? Group { get; set; }
    public bool IsHighlighted { get; set; }
}
