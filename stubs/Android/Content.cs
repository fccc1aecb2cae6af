// Stands in for Android.Content (Context, Intent, BroadcastReceiver, package manager, assets) and Android.Net.Uri.
using System.Reflection;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace Android.Content
{
    /// <summary>Every context of the app shares the process's application: its system services, permissions and package.</summary>
    public abstract class Context
    {
        public const string AlarmService = "alarm";
        public const string NotificationService = "notification";

        /// <summary>The package name is the one the phone gives the app (AppInfo).</summary>
        public string PackageName => AppInfo.Current.PackageName;

        public PackageManager PackageManager => new();

        public AssetManager Assets => new();

        public object? GetSystemService(string name) => Application.Current.SystemService(name);

        public Permission CheckSelfPermission(string permission) => Application.Current.IsGranted(permission) ? Permission.Granted : Permission.Denied;

        /// <summary>
        /// Starts the activity the intent names. A single-top activity already on top gets the intent
        /// through OnNewIntent; otherwise a new one is created and started, and the one it covers is stopped.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            var type = intent.Component ?? throw new InvalidOperationException($"No activity found to handle {intent.Action}");
            var top = Activity.current;
            var instrumentation = new Instrumentation();
            var singleTop = intent.Flags.HasFlag(ActivityFlags.SingleTop) || type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode == LaunchMode.SingleTop;
            if (top != null && top.GetType() == type && singleTop)
            {
                instrumentation.CallActivityOnNewIntent(top, intent);
                return;
            }
            if (top != null)
                instrumentation.CallActivityOnStop(top);
            var activity = (Activity)Activator.CreateInstance(type)!;
            activity.Intent = intent;
            instrumentation.CallActivityOnCreate(activity, null);
            instrumentation.CallActivityOnStart(activity);
        }

        /// <summary>Delivers the intent to a new instance of the receiver it names.</summary>
        public void SendBroadcast(Intent intent)
        {
            var type = intent.Component ?? throw new InvalidOperationException($"No receiver for {intent.Action}");
            ((BroadcastReceiver)Activator.CreateInstance(type)!).OnReceive(Application.Context, intent);
        }
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
        SingleTop = 0x20000000,
    }

    public class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        Bundle? extras;

        public Intent() { }

        public Intent(string? action, Android.Net.Uri? uri = null)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>An explicit intent for the activity or receiver of the given type.</summary>
        public Intent(Context packageContext, Type type) => Component = type;

        public Intent(Intent original)
        {
            Action = original.Action;
            Data = original.Data;
            Flags = original.Flags;
            Component = original.Component;
            extras = original.extras is null ? null : new Bundle(original.extras);
        }

        public string? Action { get; set; }

        public Android.Net.Uri? Data { get; set; }

        public ActivityFlags Flags { get; set; }

        /// <summary>The activity or receiver class the intent is for.</summary>
        internal Type? Component { get; set; }

        /// <summary>A copy of the extras, or null when none were put.</summary>
        public Bundle? Extras => extras is null ? null : new Bundle(extras);

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            (extras ??= new()).PutInt(name, value);
            return this;
        }

        public Intent PutExtra(string name, string? value)
        {
            (extras ??= new()).PutString(name, value);
            return this;
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
    }

    public class PackageManager
    {
        /// <summary>
        /// As the manifest does: the intent that starts the app's activity marked MainLauncher,
        /// or null for another package.
        /// </summary>
        public Intent? GetLaunchIntentForPackage(string packageName)
        {
            var app = Application.Context;
            var launcher = app.GetType().Assembly.GetTypes().FirstOrDefault(t =>
                t.IsSubclassOf(typeof(Activity)) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            return packageName != app.PackageName || launcher == null ? null : new Intent(Intent.ActionMain) { Component = launcher };
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's assets are its package files (MAUI's Resources/Raw).</summary>
    public class AssetManager
    {
        public Stream Open(string fileName) => FileSystem.Current.OpenAppPackageFileAsync(fileName).GetAwaiter().GetResult();
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text) => this.text = text;

        public static Uri Parse(string uriString) => new(uriString);

        public override string ToString() => text;
    }
}
