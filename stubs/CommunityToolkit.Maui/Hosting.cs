// Stands in for CommunityToolkit.Maui: XAML namespaces, UseMauiCommunityToolkit, its options and AddTransientPopup.
using CommunityToolkit.Maui.Views;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Converters")]

namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
	/// <summary>Applies the options and registers the popup service.</summary>
	public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder, Action<Options>? options = null)
	{
		options?.Invoke(new Options());
		builder.Services.AddSingleton<IPopupService, PopupService>();
		return builder;
	}
}

public class Options
{
	internal static bool ShouldSuppressExceptionsInConverters { get; private set; }
	internal static bool ShouldSuppressExceptionsInBehaviors { get; private set; }
	internal static DefaultPopupSettings PopupDefaults { get; private set; } = new();

	public void SetShouldSuppressExceptionsInConverters(bool value) => ShouldSuppressExceptionsInConverters = value;

	public void SetShouldSuppressExceptionsInBehaviors(bool value) => ShouldSuppressExceptionsInBehaviors = value;

	/// <summary>Nothing in this stand-in animates, so there is nothing to suppress.</summary>
	public void SetShouldSuppressExceptionsInAnimations(bool value) { }

	public void SetPopupDefaults(DefaultPopupSettings settings) => PopupDefaults = settings;
}

/// <summary>What every popup starts with before its own XAML sets anything.</summary>
public record DefaultPopupSettings
{
	public Thickness Margin { get; init; }
	public Thickness Padding { get; init; }
	public Color? BackgroundColor { get; init; }
}

public static class ServiceCollectionExtensions
{
	/// <summary>Registers the view model, and the view under the view model's type for IPopupService.</summary>
	public static IServiceCollection AddTransientPopup<TPopupView, TPopupViewModel>(this IServiceCollection services)
		where TPopupView : Popup
		where TPopupViewModel : class
	{
		services.AddTransient<TPopupViewModel>();
		services.AddKeyedTransient<Popup, TPopupView>(typeof(TPopupViewModel));
		return services;
	}
}
