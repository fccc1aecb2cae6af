/*
 * Handles Android notifications: it shows them at once, schedules them for later through
 * AlarmManager, and asks for the Android 13 notification permission. A scheduled notification is a
 * broadcast PendingIntent aimed at AlarmHandler, carrying id, title, message and data as intent
 * extras. When the alarm fires, AlarmHandler reads those extras back and calls
 * SendLocalNotification. That posts a notification whose tap opens the app's launch activity with
 * the same extras.
 */
using Android.Content;
using Android.Content.PM;
using Android.OS;
using CommunityToolkit.Mvvm.Messaging;
using _Microsoft.Android.Resource.Designer;
using static PelriTia.Models.WeakReferenceMessages;
using PelriTia.Services;
using AndroidX.Core.App;
using PelriTia.Platforms.Android;
using Android.App;
using Android.Util;
using Android.Graphics;

namespace PelriTia.Platforms.Android
{
    public class NotificationService : NotificationServiceShared, INotificationService
    {
        /// <summary>
        /// The channel created in SendLocalNotification and every builder use this id, so the two
        /// must stay equal for notifications to appear on Android 8 and later.
        /// </summary>
        internal static readonly string CHANNEL_ID = "notification_channel";

        public NotificationService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            // handle notifications
            WeakReferenceMessenger.Default.Register<NotificationNeedsSchedulingMessage>(this, (r, m) =>
            {
                ScheduleNotification("booking", m.Id, "Rate your trip", "Please rate your recent trip", new Dictionary<string, string> { { "actionView", "rateBooking" }, { "bookingId", m.Id.ToString() } }, m.NotifyTime);
            });
        }

        internal static void Initialize()
        {
            //android 13 notifcation permission
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu && Platform.CurrentActivity.CheckSelfPermission(global::Android.Manifest.Permission.PostNotifications) != Permission.Granted)
            {
                Platform.CurrentActivity.RequestPermissions(new string[] { global::Android.Manifest.Permission.PostNotifications }, 0);
            }
        }

        public Task<string> GetToken()
        {
            return FirebaseMsgService.GetToken();

        }

        public async Task ScheduleNotification(string IdType, int id, string title, string body, IDictionary<string, string> data, DateTime notifyTime)
        {
            // The raw id is replaced by the base class's GenerateUniqueId value for this IdType
            // before it becomes the alarm's request code and the notification id.
            id = GenerateUniqueId(IdType, id);
            ScheduleLocalNotification(id, title, body, data, notifyTime);
        }
        public static void ScheduleLocalNotification(int id, string title, string body, IDictionary<string, string> data, DateTime notifyTime)
        {
            var intent = CreateOrGetIntent(typeof(AlarmHandler), id, title, body, data);

            // The id serves as the request code, and with UpdateCurrent an earlier pending intent
            // with the same id has its extras replaced. Setting an alarm with an equal
            // PendingIntent replaces any alarm already set for it.
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(Platform.AppContext, id, intent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);

            var builder = CreateNotificationBuilder(title, body, pendingIntent);

            long triggerTimeInMillis = GetNotifyTime(notifyTime);

            var alarmManager = Platform.AppContext.GetSystemService(Context.AlarmService) as AlarmManager;
            // RtcWakeup uses wall-clock time and wakes the device. Set is inexact, so the system
            // may deliver the alarm somewhat later than requested.
            alarmManager.Set(AlarmType.RtcWakeup, triggerTimeInMillis, pendingIntent);
        }
        public static void SendLocalNotification(int id, string title, string body, IDictionary<string, string> data)
        {
            var intent = CreateOrGetIntent(typeof(BaseMainActivity), id, title, body, data);

            var pendingIntent = PendingIntent.GetActivity(Platform.AppContext, id, intent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);

            var builder = CreateNotificationBuilder(title, body, pendingIntent);

            NotificationManager notificationManager = Platform.AppContext.GetSystemService(Context.NotificationService) as NotificationManager;

            // Channels exist only from Android 8 (O). Creating a channel that already exists keeps
            // the importance the user chose, so repeating this on every call changes nothing the
            // user set.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                NotificationChannel channel = new NotificationChannel(CHANNEL_ID,
                                                    "App Notifications",
                                                    NotificationImportance.Max)
                {
                    Description = "dralenix Messages appear in this channel"
                };

                notificationManager.CreateNotificationChannel(channel);
            }

            // Posting with an id that is already shown replaces that notification, so calls
            // sharing an id keep a single entry.
            notificationManager.Notify(id, builder.Build());
        }
        private static long GetNotifyTime(DateTime notifyTime)
        {
            // ConvertTimeToUtc treats a Local or Unspecified DateTime as local time and passes a
            // UTC one through unchanged. Example: 10:00 local in a UTC+1 zone becomes 09:00 UTC,
            // then epoch milliseconds.
            return new DateTimeOffset(TimeZoneInfo.ConvertTimeToUtc(notifyTime)).ToUnixTimeMilliseconds();
        }
        private static Intent CreateOrGetIntent(Type type,  int id, string title, string body, IDictionary<string, string> data)
        {
            // The main activity is reached through the package's launch intent; any other type,
            // such as AlarmHandler, gets an explicit intent for that component.
            Intent intent = type == typeof(BaseMainActivity) ? Platform.AppContext.PackageManager.GetLaunchIntentForPackage(Platform.AppContext.PackageName) : new Intent(Platform.AppContext, type);
            // SingleTop with ClearTop brings an existing activity instance to the front instead of
            // stacking a new one.
            intent.AddFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);
            intent.PutExtra("id", id);
            intent.PutExtra("title", title);
            intent.PutExtra("message", body);
            if (data != null)
            {
                foreach (var pair in data)
                {
                    // Data extras are added after the fixed ones, so a data key named "id",
                    // "title" or "message" overwrites them.
                    intent.PutExtra(pair.Key, pair.Value);
                }
            }
            return intent;
        }

        private static NotificationCompat.Builder CreateNotificationBuilder(string title, string body, PendingIntent pendingIntent)
        {
            NotificationCompat.Builder builder = new NotificationCompat.Builder(Platform.AppContext, CHANNEL_ID)
                        .SetContentTitle(title)
                        .SetContentText(body)
                        .SetSmallIcon(Resource.Drawable.notification_icon_background)
                        .SetAutoCancel(true)
                        .SetShowWhen(false)
                        .SetContentIntent(pendingIntent);
            // The large icon is optional: if the asset is missing or can't be decoded, the
            // notification is built without it.
            try
            {
                using var stream = Platform.AppContext.Assets.Open("settings_icon.png");
                Bitmap bitmap = BitmapFactory.DecodeStream(stream);
                builder.SetLargeIcon(bitmap);
            }
            catch (Exception)
            {
            }
          
            return builder;

        }
    }

    [BroadcastReceiver(Enabled = true, Label = "Local Notifications Broadcast Receiver")]
    public class AlarmHandler : BroadcastReceiver
    {
        /// <summary>
        /// Runs when the alarm fires. It rebuilds the data dictionary from every extra except "id",
        /// so "title" and "message" are included too, then posts the notification under the same
        /// id.
        /// </summary>
        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                var extras = intent?.Extras;
                if (extras != null)
                {
                    var notificationId = extras.GetInt("id");
                    var title = extras.GetString("title");
                    var message = extras.GetString("message");
                    Dictionary<string, string> data = new Dictionary<string, string>();
                    var sendData = extras.KeySet().Where(x => x != "id");
                    foreach (var key in sendData)
                    {
                        var value = extras.GetString(key);
                        Log.Debug("AlarmHandler", "Key: {0} Value: {1}", key, value);
                        data.Add(key, value);

                    }
                    NotificationService.SendLocalNotification(notificationId, title, message, data);
                }
            }
            catch (Exception e)
            {
                // Any failure is only logged, so a broken alarm produces no notification and does
                // not crash the receiver.
                Log.Debug("AlarmHandler", e.Message);
            }

        }
    }
}
