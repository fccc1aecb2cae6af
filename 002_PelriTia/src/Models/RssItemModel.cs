/*
 * Holds feed items built on a shared base of title, link, publication date, description and image.
 * Bus service items add direction and via, service updates add a time and affected services, and
 * event items add a start and end plus affected services.
 */
using System.Xml.Serialization;

namespace PelriTia.Models;

public class RssItemModel
{
    public string Title { get; set; }
    public string Link { get; set; }
    public DateTime PubDate { get; set; }
    public string Description { get; set; }
    public string Image { get; set; } 
}

public class NewsItemModel : RssItemModel;

public class BusServiceItemModel : RssItemModel
{
    public string Direction { get; set; }
    
    public string Via { get; set; }
}

public class ServiceUpdateItemModel : RssItemModel
{
    public DateTime? When { get; set; }

    public IEnumerable<AffectedServiceModel> AffectedServices { get; set; }
}

public class WhatsOnItemModel : RssItemModel
{
    public DateTime? Start { get; set; }

    public DateTime? End { get; set; }

    public IEnumerable<AffectedServiceModel> AffectedServices { get; set; }
}

/// <summary>
/// Each affected service is just a name and a link.
/// </summary>
public class AffectedServiceModel
{
    public string Name { get; set; }

    public string Link { get; set; }
}
