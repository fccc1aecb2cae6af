namespace PelriTia.Platforms.Android;

using global::Android.App;
using global::Android.Content;
using global::Android.Content.PM;

/// <summary>
/// The launcher. Single top, so a notification tap or an app link reaches the running activity
/// through OnNewIntent; app links are the portal's https addresses.
/// </summary>
[Activity(MainLauncher = true, LaunchMode = LaunchMode.SingleTop, Exported = true)]
[IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "https", DataHost = "localhost", AutoVerify = true)]
public class MainActivity : BaseMainActivity
{
}
