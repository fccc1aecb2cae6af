/*
 * A public class with only an empty constructor; it holds no state and has no behaviour.
 */
namespace PelriTia.Platforms.Android
{
    public class PlatformClass1
    {
        public PlatformClass1()
        {
        }
    }
}
