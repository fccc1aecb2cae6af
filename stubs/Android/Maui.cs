// Stands in for MAUI's Android-only API: MauiApplication, MauiAppCompatActivity, Platform.CurrentActivity/AppContext and the Android lifecycle events.
using Android.App;
using Android.Content;
using Android.OS;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.LifecycleEvents;

namespace Microsoft.Maui
{
    /// <summary>Builds the app from CreateMauiApp when Android creates the application.</summary>
    public abstract class MauiApplication : global::Android.App.Application, IPlatformApplication
    {
        public IServiceProvider Services { get; protected set; } = null!;

        public IApplication Application { get; protected set; } = null!;

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            IPlatformApplication.Current = this;
            Services = CreateMauiApp().Services;
            Application = Services.GetRequiredService<IApplication>();
            base.OnCreate();
        }
    }

    /// <summary>
    /// Fires the Android lifecycle events registered with AddAndroid (kept in MAUI's lifecycle event
    /// service), and creates the app's window when created; its start, stop and back reach the window.
    /// </summary>
    public class MauiAppCompatActivity : Activity
    {
        IWindow? window;
        bool stopped;

        protected internal override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Fire<AndroidLifecycle.OnCreate>(del => del(this, savedInstanceState));
            var platformApplication = IPlatformApplication.Current ?? throw new InvalidOperationException("The MauiApplication has not been created.");
            window = platformApplication.Application.CreateWindow(new ActivationState(new MauiContext(platformApplication.Services)));
            window.Created();
        }

        protected internal override void OnStart()
        {
            base.OnStart();
            if (stopped)
                window?.Resumed();
            stopped = false;
            // The window is activated on every start here, and Resumed comes only on a start after
            // a stop, unlike MAUI, which activates the window on resume and resumes it on restart.
            window?.Activated();
            Fire<AndroidLifecycle.OnStart>(del => del(this));
        }

        protected internal override void OnStop()
        {
            // The window is deactivated on stop here, unlike MAUI, which deactivates it when the
            // activity pauses.
            window?.Deactivated();
            window?.Stopped();
            stopped = true;
            Fire<AndroidLifecycle.OnStop>(del => del(this));
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            window?.Destroying();
            base.OnDestroy();
        }

        /// <summary>A registered handler returning true, or the window, may take the back press; else the activity finishes.</summary>
        public override void OnBackPressed()
        {
            var handled = false;
            Fire<AndroidLifecycle.OnBackPressed>(del => handled = del(this) || handled);
            if (!handled && window?.BackButtonClicked() != true)
                base.OnBackPressed();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent? data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            Fire<AndroidLifecycle.OnActivityResult>(del => del(this, requestCode, resultCode, data));
        }

        static void Fire<TDelegate>(Action<TDelegate> action) where TDelegate : Delegate =>
            IPlatformApplication.Current?.Services.GetService<ILifecycleEventService>()?.InvokeEvents(typeof(TDelegate).Name, action);
    }
}

namespace Microsoft.Maui.LifecycleEvents
{
    public interface IAndroidLifecycleBuilder : ILifecycleBuilder { }

    public static class AndroidLifecycle
    {
        public delegate void OnCreate(Activity activity, Bundle? savedInstanceState);
        public delegate void OnStart(Activity activity);
        public delegate void OnStop(Activity activity);
        public delegate bool OnBackPressed(Activity activity);
        public delegate void OnActivityResult(Activity activity, int requestCode, Result resultCode, Intent? data);
    }

    /// <summary>The events go to MAUI's own lifecycle builder, under the delegate's name.</summary>
    public static class AndroidLifecycleExtensions
    {
        public static ILifecycleBuilder AddAndroid(this ILifecycleBuilder builder, Action<IAndroidLifecycleBuilder> configureDelegate)
        {
            configureDelegate(new AndroidLifecycleBuilder(builder));
            return builder;
        }

        public static IAndroidLifecycleBuilder OnCreate(this IAndroidLifecycleBuilder lifecycle, AndroidLifecycle.OnCreate del) => lifecycle.On(del);
        public static IAndroidLifecycleBuilder OnStart(this IAndroidLifecycleBuilder lifecycle, AndroidLifecycle.OnStart del) => lifecycle.On(del);
        public static IAndroidLifecycleBuilder OnStop(this IAndroidLifecycleBuilder lifecycle, AndroidLifecycle.OnStop del) => lifecycle.On(del);
        public static IAndroidLifecycleBuilder OnBackPressed(this IAndroidLifecycleBuilder lifecycle, AndroidLifecycle.OnBackPressed del) => lifecycle.On(del);
        public static IAndroidLifecycleBuilder OnActivityResult(this IAndroidLifecycleBuilder lifecycle, AndroidLifecycle.OnActivityResult del) => lifecycle.On(del);

        static IAndroidLifecycleBuilder On<TDelegate>(this IAndroidLifecycleBuilder lifecycle, TDelegate del) where TDelegate : Delegate
        {
            lifecycle.AddEvent(typeof(TDelegate).Name, del);
            return lifecycle;
        }

        sealed class AndroidLifecycleBuilder(ILifecycleBuilder builder) : IAndroidLifecycleBuilder
        {
            public void AddEvent<TDelegate>(string eventName, TDelegate action) where TDelegate : Delegate => builder.AddEvent(eventName, action);
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static class AndroidPlatformExtensions
    {
        extension(Platform)
        {
            /// <summary>The activity created or started last, until it is destroyed.</summary>
            public static Activity? CurrentActivity => Activity.current;

            public static Context AppContext => global::Android.App.Application.Context;
        }
    }
}
