#if ANDROID
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Microsoft.Maui.Controls.Handlers.Compatibility;
#endif
using Microsoft.Maui.Devices;
using Microsoft.Maui.Handlers;
using Microsoft.Maui;
#if ANDROID
using Microsoft.Maui.Platform;
#endif

namespace PelriTia.Handlers;

public class PreventScreenshotImageHandler : ImageHandler
{
#if ANDROID
    Window window;

    protected override void ConnectHandler(ImageView platformView)
    {
        base.ConnectHandler(platformView);            
        var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
        if (activity is not null && activity.Window is not null)
        {
            window = activity.Window;
            window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
        }
    }         

    protected override void DisconnectHandler(ImageView platformView)
    {
        base.DisconnectHandler(platformView);

        window.ClearFlags(WindowManagerFlags.Secure);
    }
#endif
}
