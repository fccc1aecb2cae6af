/*
 * Sends breadcrumb messages, exceptions and custom key values to Firebase Crashlytics. Log joins
 * its messages with single spaces, so ("a", "b") is logged as "a b", and it does nothing for a
 * null or empty array.
 */
namespace PelriTia.Platforms.Android;

using Firebase.Crashlytics;
using PelriTia.Services;

public class FirebaseCrashlyticsService : IFirebaseCrashlyticsService
{
    public void Log(params string[] messages)
    {
        if (messages == null || messages.Length == 0)
        {
            return;
        }

        string combinedMessages = string.Join(" ", messages);

        Firebase.Crashlytics.FirebaseCrashlytics.Instance.Log(combinedMessages);
    }

    public void RecordException(Exception ex)
    {
        // The .NET exception is wrapped as a Java Throwable because Crashlytics records Java
        // throwables.
        FirebaseCrashlytics.Instance.RecordException(Java.Lang.Throwable.FromException(ex));
    }

    public void RecordInfo(string key, string val)
    {
        FirebaseCrashlytics.Instance.SetCustomKey(key, val);
    }

    public void RecordInfo(string key, int val)
    {
        FirebaseCrashlytics.Instance.SetCustomKey(key, val);
    }

    public void RecordInfo(string key, bool val)
    {
        FirebaseCrashlytics.Instance.SetCustomKey(key, val);
    }
}
