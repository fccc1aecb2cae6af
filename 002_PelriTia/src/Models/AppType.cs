/*
 * Device platform, Android or IOS, passed with push token updates; it has no string converter of
 * its own.
 */
namespace PelriTia.Models
{
    public enum AppType
    {
        Android,
        IOS
    }
}
