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
    /// <summary>Keeps every event logged and the user properties set.</summary>
    public sealed class FirebaseAnalytics
    {
        readonly List<(string Name, IReadOnlyDictionary<string, object?>? Parameters)> events = new();
        readonly Dictionary<string, string> userProperties = new();

        public static FirebaseAnalytics GetInstance(Context? context) => FirebaseApp.Instance.Get(() => new FirebaseAnalytics());

        public IReadOnlyList<(string Name, IReadOnlyDictionary<string, object?>? Parameters)> Events
        {
            get { lock (events) return events.ToArray(); }
        }

        public IReadOnlyDictionary<string, string> UserProperties
        {
            get { lock (userProperties) return new Dictionary<string, string>(userProperties); }
        }

        public void LogEvent(string name, Bundle? parameters)
        {
            lock (events)
                events.Add((name, parameters is null ? null : new Dictionary<string, object?>(parameters.Values)));
        }

        /// <summary>A null value clears the property.</summary>
        public void SetUserProperty(string name, string? value)
        {
            lock (userProperties)
            {
                if (value is null)
                    userProperties.Remove(name);
                else
                    userProperties[name] = value;
            }
        }
    }
}

namespace Firebase.Crashlytics
{
    /// <summary>Keeps the log lines, custom keys and recorded exceptions; while collection is off, reports wait until sent.</summary>
    public sealed class FirebaseCrashlytics
    {
        readonly object gate = new();
        readonly List<string> logs = new();
        readonly List<Java.Lang.Throwable> reports = new(), unsent = new();
        readonly Dictionary<string, object> customKeys = new();
        bool collectionEnabled = true;

        public static FirebaseCrashlytics Instance => FirebaseApp.Instance.Get(() => new FirebaseCrashlytics());

        public IReadOnlyList<string> Logs { get { lock (gate) return logs.ToArray(); } }
        public IReadOnlyList<Java.Lang.Throwable> Reports { get { lock (gate) return reports.ToArray(); } }
        public IReadOnlyDictionary<string, object> CustomKeys { get { lock (gate) return new Dictionary<string, object>(customKeys); } }

        public void SetCrashlyticsCollectionEnabled(bool enabled)
        {
            lock (gate)
                collectionEnabled = enabled;
        }

        public void SendUnsentReports()
        {
            lock (gate)
            {
                reports.AddRange(unsent);
                unsent.Clear();
            }
        }

        public void Log(string message)
        {
            lock (gate)
                logs.Add(message);
        }

        public void RecordException(Java.Lang.Throwable throwable)
        {
            lock (gate)
                (collectionEnabled ? reports : unsent).Add(throwable);
        }

        public void SetCustomKey(string key, string value) => SetKey(key, value);
        public void SetCustomKey(string key, int value) => SetKey(key, value);
        public void SetCustomKey(string key, bool value) => SetKey(key, value);

        void SetKey(string key, object value)
        {
            lock (gate)
                customKeys[key] = value;
        }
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
