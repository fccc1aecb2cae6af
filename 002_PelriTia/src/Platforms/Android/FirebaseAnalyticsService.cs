/*
 * Logs analytics events and user properties to Firebase Analytics for the current activity. The
 * string overload builds a one-entry parameter dictionary and passes it to the dictionary
 * overload, which turns each value into a typed Bundle entry.
 */
namespace PelriTia.Platforms.Android;

using Firebase.Analytics;
using PelriTia.Services;

public class FirebaseAnalyticsService : IFirebaseAnalyticsService
{
	public void Log(string value, string eventName = "screen_view", string paramName = "screen_name")
	{
		// Removes every "ViewModel" occurrence, so a value of "HomeViewModel" is logged as
		// screen_name "Home" by default.
		Log(eventName, new Dictionary<string, object> {
			{ paramName, value.Replace("ViewModel", "", StringComparison.InvariantCulture) }
		});
	}

	public void Log(string eventName, IDictionary<string, object>? parameters)
	{
		var firebaseAnalytics = FirebaseAnalytics.GetInstance(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity);

		if (parameters == null)
		{
			firebaseAnalytics.LogEvent(eventName, null);
			return;
		}

		global::Android.OS.Bundle bundle = new global::Android.OS.Bundle();

		foreach (var param in parameters)
		{
			switch (param.Value) {
				case string s: bundle.PutString(param.Key, s); break;
				case int i: bundle.PutInt(param.Key, i); break;
				case long l: bundle.PutLong(param.Key, l); break;
				case double d: bundle.PutDouble(param.Key, d); break;
				case float f: bundle.PutFloat(param.Key, f); break;
				case bool b: bundle.PutBoolean(param.Key, b); break;
				// Any other type falls back to its string form, and a null value becomes an empty
				// string.
				default: bundle.PutString(param.Key, param.Value?.ToString() ?? string.Empty); break;
			}
		}

		firebaseAnalytics.LogEvent(eventName, bundle);
	}

	public void SetUserProperty(string key, string value)
	{
		var firebaseAnalytics = FirebaseAnalytics.GetInstance(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity);
		firebaseAnalytics.SetUserProperty(key, value);
	}
}
