/*
 * Describes a journey as an ordered list of stop entries. Each entry holds a Stop and its events,
 * and each event pairs an Action with a geofence trigger (a type and an integer value) and a
 * priority. The list itself also carries route references, an origin and a destination.
 */
namespace PelriTia.Models;

public class JourneySequenceModel : BasicObjectList<SequenceItem>
{
    public List<int> BushubRouteRefs { get; set; }
    public string Origin { get; set; }
    public string Destination { get; set; }
}

public class SequenceItem
{
    public int Id { get; set; }
    public Stop Stop { get; set; }
    public List<Event> Events { get; set; }
}

public class Event
{
    public int Id { get; set; }
    public Action Action { get; set; }
    public Geofence When { get; set; }
    public Priority Priority { get; set; }
}

/// <summary>
/// Inside PelriTia.Models this name takes precedence over System.Action; Media extends it with a
/// Url.
/// </summary>
public class Action
{
    public int Id { get; set; }
    public ActionEnum Type { get; set; }
}

public class Geofence
{
    public GeofenceEnum Type { get; set; }
    public int Value { get; set; }
}

public class Stop
{
    public string AtcoCode { get; set; }
    public string Name { get; set; }
    public LatLng Location { get; set; }
}

public class LatLng
{
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}
