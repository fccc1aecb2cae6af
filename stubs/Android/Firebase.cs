// Stands in for Xamarin.Firebase: FirebaseApp, Analytics, Crashlytics and Cloud Messaging.
using System.Collections.Concurrent;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Firebase.Messaging;

namespace Firebase
{
    /// <summary>The app's Firebase: one per application, so each start of the app has fresh Firebase state.</summary>
    public sealed class FirebaseApp
    {
        static readonly object Gate = new();
        static FirebaseApp? current;
        readonly Application? application;
        readonly ConcurrentDictionary<Type, object> components = new();

        FirebaseApp(Application? application) => this.application = application;

        public static FirebaseApp Instance
        {
            get
            {
                lock (Gate)
                {
                    var application = Application.Created;
                    if (current == null || current.application != application)
                        current = new FirebaseApp(application);
                    return current;
                }
            }
        }

        public static FirebaseApp InitializeApp(Context context) => Instance;

        internal T Get<T>(Func<T> create) where T : class => (T)components.GetOrAdd(typeof(T), _ => create());
    }
}

namespace Firebase.Analytics
{
    /// <summary>Events and user properties go to the trace listeners, as Android.Util.Log's lines do; user properties are kept for Remote Config's conditions.</summary>
    public sealed class FirebaseAnalytics
    {
        internal ConcurrentDictionary<string, string?> UserProperties { get; } = new();

        public static FirebaseAnalytics GetInstance(Context? context) => FirebaseApp.Instance.Get(() => new FirebaseAnalytics());

        public void LogEvent(string name, Bundle? parameters) =>
            System.Diagnostics.Trace.WriteLine($"Analytics: {name} {string.Join(", ", parameters?.Values.Select(p => $"{p.Key}={p.Value}") ?? [])}");

        public void SetUserProperty(string name, string? value)
        {
            UserProperties[name] = value;
            System.Diagnostics.Trace.WriteLine($"Analytics: user property {name}={value}");
        }
    }
}

namespace Firebase.Crashlytics
{
    /// <summary>Log lines, custom keys and reports go to the trace listeners; while collection is off, reports wait until sent.</summary>
    public sealed class FirebaseCrashlytics
    {
        readonly List<Java.Lang.Throwable> unsent = new();
        bool collectionEnabled = true;

        public static FirebaseCrashlytics Instance => FirebaseApp.Instance.Get(() => new FirebaseCrashlytics());

        public void SetCrashlyticsCollectionEnabled(bool enabled)
        {
            lock (unsent)
                collectionEnabled = enabled;
        }

        public void SendUnsentReports()
        {
            lock (unsent)
            {
                unsent.ForEach(Report);
                unsent.Clear();
            }
        }

        public void Log(string message) => System.Diagnostics.Trace.WriteLine($"Crashlytics: {message}");

        public void RecordException(Java.Lang.Throwable throwable)
        {
            lock (unsent)
            {
                if (collectionEnabled)
                    Report(throwable);
                else
                    unsent.Add(throwable);
            }
        }

        public void SetCustomKey(string key, string value) => SetKey(key, value);
        public void SetCustomKey(string key, int value) => SetKey(key, value);
        public void SetCustomKey(string key, bool value) => SetKey(key, value);

        static void SetKey(string key, object value) => System.Diagnostics.Trace.WriteLine($"Crashlytics: key {key}={value}");

        static void Report(Java.Lang.Throwable throwable) => System.Diagnostics.Trace.WriteLine($"Crashlytics: report {throwable}");
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Service
    {
        public virtual void OnNewToken(string token) { }

        public virtual void OnMessageReceived(RemoteMessage message) { }
    }

    public sealed class RemoteMessage
    {
        readonly Notification? notification;

        internal RemoteMessage(IDictionary<string, string> data, Notification? notification)
        {
            Data = data;
            this.notification = notification;
        }

        public IDictionary<string, string> Data { get; }

        /// <summary>Null for a message that carries data only.</summary>
        public Notification? GetNotification() => notification;

        public sealed class Notification(string? title, string? body)
        {
            public string? Title { get; } = title;
            public string? Body { get; } = body;
        }
    }

    /// <summary>
    /// Cloud Messaging on the phone: hands out the device token and delivers what is sent to the
    /// app's messaging service (the one that filters for the messaging event, as the manifest says).
    /// </summary>
    public sealed class FirebaseMessaging
    {
        const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";
        string token = Guid.NewGuid().ToString("N");

        public static FirebaseMessaging Instance => FirebaseApp.Instance.Get(() => new FirebaseMessaging());

        public Android.Gms.Tasks.Task GetToken() => Android.Gms.Tasks.Task.FromResult(token);

        /// <summary>For the phone or a test: Firebase gives the device a new token, and the app's service hears of it.</summary>
        public void SetToken(string newToken)
        {
            token = newToken;
            AppService()?.OnNewToken(newToken);
        }

        /// <summary>
        /// For the phone or a test: a message sent to the device. With a title or body it carries a
        /// notification part; without, data only.
        /// </summary>
        public void Push(IDictionary<string, string> data, string? title = null, string? body = null)
        {
            var notification = title is null && body is null ? null : new RemoteMessage.Notification(title, body);
            AppService()?.OnMessageReceived(new RemoteMessage(new Dictionary<string, string>(data), notification));
        }

        static FirebaseMessagingService? AppService()
        {
            var type = Application.Context.GetType().Assembly.GetTypes().FirstOrDefault(t =>
                t.IsSubclassOf(typeof(FirebaseMessagingService)) && !t.IsAbstract
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(MessagingEvent)));
            return type is null ? null : (FirebaseMessagingService)Activator.CreateInstance(type)!;
        }
    }
}
