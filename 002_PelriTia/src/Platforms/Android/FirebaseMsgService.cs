/*
 * Receives Firebase Cloud Messaging callbacks on Android and passes them into the app. A refreshed
 * registration token is sent through the weak-reference messenger as a FirebaseNotificationToken,
 * for whichever object registered for it. Each incoming message is shown as a local notification
 * through NotificationService. GetToken turns the Firebase token request into an awaitable task by
 * attaching a completion listener backed by a TaskCompletionSource.
 */
using Android.App;
using Android.Gms.Extensions;
using Android.Gms.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using Firebase.Messaging;
using PelriTia.Services;
using System.Threading.Tasks;
using System;

namespace PelriTia.Platforms.Android
{

    /// <summary>
    /// The service is not exported, so other apps can't start it, and it is filtered to the
    /// messaging event. DirectBootAware lets it run before the user unlocks the device after a
    /// reboot.
    /// </summary>
    [Service(Exported = false, DirectBootAware = true), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseMsgService : FirebaseMessagingService
    {
        const string TAG = "FirebaseMsgService";
        public override void OnNewToken(string refreshedToken)
        {
            base.OnNewToken(refreshedToken);
            global::Android.Util.Log.Debug(TAG, "Refreshed token received");
            SendRegistrationToServer(refreshedToken);
        }

        private void SendRegistrationToServer(string fcmToken)
        {
            WeakReferenceMessenger.Default.Send(new FirebaseNotificationToken(fcmToken));
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            var messageBody = message.GetNotification();
            var messageData = message.Data;

            global::Android.Util.Log.Debug(TAG, "Notification Message Body: " + messageBody?.Body);
            // Always uses notification id 0, so a newer message replaces one still on screen.
            // Title and body are null when the message carries only data.
            NotificationService.SendLocalNotification(0, messageBody?.Title, messageBody?.Body, messageData);

            base.OnMessageReceived(message);
        }

        internal static async Task<string> GetToken()
        {
            var listener = new FirebaseListener();
            // The first await waits for the Firebase task. The second yields the token string, or
            // null when the request failed.
            await FirebaseMessaging.Instance.GetToken().AddOnCompleteListener(listener);
            var tokenResult = await listener.GetToken();
            global::Android.Util.Log.Debug(TAG, "FCM push token retrieved");
            return tokenResult;
        }

        private class FirebaseListener : Java.Lang.Object, IOnCompleteListener
        {
            /// <summary>
            /// RunContinuationsAsynchronously keeps the code awaiting the token from running inline
            /// inside the Java completion callback.
            /// </summary>
            private TaskCompletionSource<string> tcs = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

            public Task<string> GetToken() => tcs.Task;
            public void OnComplete(global::Android.Gms.Tasks.Task task)
            {
                if (task.IsSuccessful)
                {
                    var tokenResult = task.Result.ToString();
                    tcs.SetResult(tokenResult);
                }
                else
                {
                    // A failed request completes with null rather than an exception, so callers
                    // must check for a null token.
                    tcs.SetResult(null);
                }
            }
        }
    }
}
