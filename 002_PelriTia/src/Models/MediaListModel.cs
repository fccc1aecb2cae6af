/*
 * Lists media entries, each an Action that also carries a URL.
 */
namespace PelriTia.Models;

public class MediaListModel : BasicObjectList<Media>;
    
public class Media : Action
{
    public string Url { get; set; }
}
