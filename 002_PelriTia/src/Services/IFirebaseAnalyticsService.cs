/*
 * Logs analytics events and sets user properties.
 */
namespace PelriTia.Services
{
    public interface IFirebaseAnalyticsService
    {
        /// <summary>
        /// With the defaults, Log("Home") records a screen_view event whose screen_name parameter
        /// is "Home".
        /// </summary>
        void Log(string value, string eventName = "screen_view", string paramName = "screen_name");
        void Log(string eventName, IDictionary<string, object> parameters);
        void SetUserProperty(string key, string value);
    }
}
