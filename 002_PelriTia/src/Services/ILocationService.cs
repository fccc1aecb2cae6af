/*
 * Supplies the device's last known Location, which may be null.
 */
using Microsoft.Maui.Devices.Sensors;

namespace PelriTia.Services;

public interface ILocationService
{
    Task<Location?> GetLastLocationAsync();
}
