/*
 * Completes at once and ignores the given colour, so awaiting callers on Android continue
 * immediately.
 */
using PelriTia.Services;
using Color = Microsoft.Maui.Graphics.Color;

namespace PelriTia.Platforms.Android
{
    public class NativeStyleService : INativeStyleService
    {
        public Task ForceNavBarColorUpdate(Color colour)
        {
            return Task.CompletedTask;
        }
    }   
}
