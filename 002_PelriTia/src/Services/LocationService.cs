/*
 * Gets the device's last known position, asking for when-in-use location permission first, and
 * runs this work on the main thread. Any exception is logged to the crash service by message only
 * and gives null. An extension turns a position into a "latitude,longitude" string.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;

namespace PelriTia.Services
{

    public class LocationService : ILocationService
    {
        private IPermisssionsService _permisssionsService;
        private IFirebaseCrashlyticsService _crashService;

        public LocationService(IPermisssionsService permisssionsService, IFirebaseCrashlyticsService crashService)
        {
            _permisssionsService = permisssionsService;
            _crashService = crashService;
        }

        /// <summary>
        /// No new fix is requested, so the result can be stale or null even with permission
        /// granted.
        /// </summary>
        public async Task<Location?> GetLastLocationAsync() => await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            Location? location;
            try
            {
                await _permisssionsService.CheckAndRequestPermissionAsync(new Permissions.LocationWhenInUse());
                location = await Geolocation.GetLastKnownLocationAsync();
            }
            catch (Exception ex)
            {
                _crashService.Log(ex.Message);
                location = null;
            }
            return location;
        });
    }

    public static class GeolocationExtensions
    {
        /// <summary>
        /// Formats as "latitude,longitude" using the invariant culture, so null stays null for
        /// callers.
        /// </summary>
        public static string? ToLatLngString(this Location? l)
        {
            if (l == null) { return null; }
            else { return FormattableString.Invariant($"{l.Latitude},{l.Longitude}"); }
        }
    }
}
