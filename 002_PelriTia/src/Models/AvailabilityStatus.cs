using  System.Text.Json.Serialization;
namespace  PelriTia.Models;

/// <summary>
/// Represents the availability status of a bus service
/// </summary>
public enum AvailabilityStatus
{
    /// <summary>
    /// Availability not determined
    /// </summary>
    Unknown,
    
    /// <summary>
    /// Seats available
    /// </summary>
    Available,
    
    /// <summary>
    /// Limited seating available
    /// </summary>
    Limited,
    
    /// <summary>
    /// Service is full
    /// </summary>
    Full
}
