// Stands in for Android.App's application, activity, service and instrumentation, and the manifest attributes.
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    /// <summary>The process's application: one at a time, holding the system services and granted permissions.</summary>
    public class Application : Context
    {
        static Application? current;
        readonly HashSet<string> granted = new();
        readonly AlarmManager alarmManager = new();
        readonly NotificationManager notificationManager = new();

        /// <summary>A new application is a new process: no activity runs yet.</summary>
        public Application()
        {
            current = this;
            Activity.current = null;
        }

        public static Context Context => Current;

        internal static Application Current => current ?? throw new InvalidOperationException("No application has been created.");

        internal static Application? Created => current;

        public virtual void OnCreate() { }

        internal object? SystemService(string name) => name switch
        {
            AlarmService => alarmManager,
            NotificationService => notificationManager,
            _ => null,
        };

        internal bool IsGranted(string permission)
        {
            lock (granted)
                return granted.Contains(permission);
        }

        /// <summary>The phone's user allows what the app asks for.</summary>
        internal void Grant(IEnumerable<string> permissions)
        {
            lock (granted)
                granted.UnionWith(permissions);
        }
    }

    public class Activity : Context
    {
        internal static Activity? current;

        /// <summary>The intent that started the activity.</summary>
        public Intent? Intent { get; set; }

        public bool IsFinishing { get; private set; }

        protected internal virtual void OnCreate(Bundle? savedInstanceState) => current = this;

        protected internal virtual void OnNewIntent(Intent? intent) { }

        protected internal virtual void OnStart() => current = this;

        protected internal virtual void OnStop() { }

        protected virtual void OnDestroy()
        {
            if (current == this)
                current = null;
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent? data) { }

        /// <summary>With nothing to go back to, the activity finishes.</summary>
        public virtual void OnBackPressed() => Finish();

        public void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            OnStop();
            OnDestroy();
        }

        public void RequestPermissions(string[] permissions, int requestCode) => Application.Current.Grant(permissions);
    }

    /// <summary>Base of the app's services; the app uses none of a context's members through it.</summary>
    public abstract class Service { }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
    }

    /// <summary>What Android calls on an activity; the phone drives an activity through it.</summary>
    public class Instrumentation
    {
        public void CallActivityOnCreate(Activity activity, Bundle? icicle) => activity.OnCreate(icicle);

        public void CallActivityOnNewIntent(Activity activity, Intent? intent) => activity.OnNewIntent(intent);

        public void CallActivityOnStart(Activity activity) => activity.OnStart();

        public void CallActivityOnStop(Activity activity) => activity.OnStop();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public bool DirectBootAware { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute(string[] actions) : Attribute
    {
        public string[] Actions { get; } = actions;
        public string[]? Categories { get; set; }
        public string? DataScheme { get; set; }
        public string? DataHost { get; set; }
        public bool AutoVerify { get; set; }
    }
}

namespace Android.Content
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public string? Label { get; set; }
    }
}
