/*
 * Android's application class for the app; it hands MAUI the app that MauiProgram.CreateMauiApp
 * builds.
 */
namespace PelriTia.Platforms.Android;

using global::Android.App;
using Microsoft.Maui;
using Microsoft.Maui.Hosting;

[Application]
public class MainApplication : MauiApplication
{
	protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
