/*
 * Passes Android intent extras to listeners through the weak-reference messenger as a list of
 * key/value pairs, both for the launch intent in OnCreate and for later intents in OnNewIntent.
 * OnNewIntent also hands view links that arrive while the activity is running to MAUI's app-link
 * handling.
 */
namespace PelriTia.Platforms.Android;

using CommunityToolkit.Mvvm.Messaging;
using PelriTia.Services;
using global::Android.App;
using global::Android.Content;
using global::Android.OS;
using Microsoft.Maui;

public class BaseMainActivity : MauiAppCompatActivity
{
	protected override void OnCreate(Bundle? savedInstanceState)
	{
		base.OnCreate(savedInstanceState);
		NewIntentMaybeForNotifications(Intent!.Extras);
	}

	protected override void OnNewIntent(Intent? intent)
	{
		base.OnNewIntent(intent);

		NewIntentMaybeForNotifications(intent!.Extras);

		// Links when app is already open
		if (Intent.ActionView.Equals(intent.Action) &&
				intent.Data != null &&
				Uri.TryCreate(intent.Data.ToString(), UriKind.RelativeOrAbsolute, out var uri))
		{
			Microsoft.Maui.Controls.Application.Current?.SendOnAppLinkRequestReceived(uri);
		}
	}

	public void NewIntentMaybeForNotifications(Bundle? extras)
	{
		if (extras != null)
		{
			List<Tuple<string, string>> keyValList = new();

			foreach (var key in extras.KeySet())
			{
				// Each value is read as a string. The null-forgiving operator only silences the
				// warning, so null values are still added to the list.
				var value = extras.GetString(key);
				global::Android.Util.Log.Debug("MainActivity", "Key: {0} Value: {1}", key, value);
				keyValList.Add(new Tuple<string, string>(key, value!));
			}

			WeakReferenceMessenger.Default.Send(new NotificationData(keyValList));
		}
	}
}
