// Stands in for Android.App's notifications, pending intents and alarms, AndroidX NotificationCompat and the app's resource designer.
using Android.App;
using Android.Content;
using Android.Graphics;

namespace Android.App
{
    [Flags]
    public enum PendingIntentFlags
    {
        Immutable = 0x04000000,
        UpdateCurrent = 0x08000000,
    }

    /// <summary>An intent handed to the system to be sent later: a tap on a notification or an alarm.</summary>
    public sealed class PendingIntent
    {
        static readonly Dictionary<(bool, int, Type?, string?, string?), PendingIntent> Issued = new();
        readonly bool forActivity;
        Intent intent;

        PendingIntent(bool forActivity, Intent intent)
        {
            this.forActivity = forActivity;
            this.intent = intent;
        }

        public static PendingIntent GetActivity(Context? context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(true, requestCode, intent, flags);

        public static PendingIntent GetBroadcast(Context? context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(false, requestCode, intent, flags);

        /// <summary>
        /// The same request code and intent (extras aside) give back the pending intent already issued;
        /// UpdateCurrent puts the new extras in it.
        /// </summary>
        static PendingIntent Get(bool forActivity, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (Issued)
            {
                var key = (forActivity, requestCode, intent.Component, intent.Action, intent.Data?.ToString());
                if (!Issued.TryGetValue(key, out var pending))
                    return Issued[key] = new PendingIntent(forActivity, new Intent(intent));
                if (flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                    pending.intent = new Intent(intent);
                return pending;
            }
        }

        /// <summary>Starts the activity or broadcasts to the receiver, as the app itself would.</summary>
        public void Send()
        {
            var context = Application.Context;
            if (forActivity)
                context.StartActivity(new Intent(intent));
            else
                context.SendBroadcast(new Intent(intent));
        }
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
    }

    public sealed class AlarmManager
    {
        const long LongestWait = 0xfffffffe;
        readonly Dictionary<PendingIntent, Timer> alarms = new();

        /// <summary>At the trigger time (epoch milliseconds) the operation is sent; setting it again replaces the earlier alarm.</summary>
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            Timer? timer = null;
            timer = new Timer(_ =>
            {
                lock (alarms)
                {
                    if (alarms.GetValueOrDefault(operation) != timer)
                        return;
                    alarms.Remove(operation);
                }
                timer!.Dispose();
                if (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() < triggerAtMillis)
                    Set(type, triggerAtMillis, operation);
                else
                    operation.Send();
            });
            lock (alarms)
            {
                if (alarms.Remove(operation, out var earlier))
                    earlier.Dispose();
                alarms[operation] = timer;
            }
            timer.Change(Math.Clamp(triggerAtMillis - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), 0, LongestWait), Timeout.Infinite);
        }
    }

    public enum NotificationImportance
    {
        Max = 5,
    }

    /// <summary>The phone's status bar shows every channel alike.</summary>
    public sealed class NotificationChannel
    {
        public NotificationChannel(string id, string? name, NotificationImportance importance) { }

        public string? Description { get; set; }
    }

    /// <summary>What the phone's status bar shows: the title and text; icons and timing aside.</summary>
    public sealed class Notification
    {
        internal Notification(string? title, string? text, PendingIntent? contentIntent)
        {
            Title = title;
            Text = text;
            ContentIntent = contentIntent;
        }

        public string? Title { get; }
        public string? Text { get; }

        /// <summary>Sent when the user taps the notification.</summary>
        public PendingIntent? ContentIntent { get; }
    }

    /// <summary>The status bar: keeps every notification posted, in order, for the phone to show.</summary>
    public sealed class NotificationManager
    {
        readonly List<(int Id, Notification Notification)> posted = new();

        public IReadOnlyList<(int Id, Notification Notification)> Posted
        {
            get { lock (posted) return posted.ToArray(); }
        }

        public void CreateNotificationChannel(NotificationChannel channel) { }

        public void Notify(int id, Notification notification)
        {
            lock (posted)
                posted.Add((id, notification));
        }
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public sealed class Builder
        {
            string? title, text;
            PendingIntent? contentIntent;

            public Builder(Context context, string channelId) { }

            public Builder SetContentTitle(string? title) { this.title = title; return this; }
            public Builder SetContentText(string? text) { this.text = text; return this; }
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Bitmap? icon) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetShowWhen(bool show) => this;
            public Builder SetContentIntent(PendingIntent? intent) { contentIntent = intent; return this; }

            public Notification Build() => new(title, text, contentIntent);
        }
    }
}

namespace _Microsoft.Android.Resource.Designer
{
    public class Resource
    {
        public class Drawable
        {
            public const int notification_icon_background = 0x7f080001;
        }
    }
}
