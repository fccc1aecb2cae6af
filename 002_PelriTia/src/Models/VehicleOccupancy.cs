using System.Text.Json.Serialization;

namespace PelriTia.Models;

/// <summary>
/// Represents the passenger occupancy level of a vehicle
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum VehicleOccupancy
{
    /// <summary>
    /// Occupancy information not available
    /// </summary>
    NotAvailable,
    
    /// <summary>
    /// Low passenger occupancy
    /// </summary>
    Low,
    
    /// <summary>
    /// Medium passenger occupancy
    /// </summary>
    Medium,
    
    /// <summary>
    /// High passenger occupancy
    /// </summary>
    High
}
