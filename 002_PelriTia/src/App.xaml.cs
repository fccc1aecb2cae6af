using CommunityToolkit.Mvvm.Messaging;
using PelriTia.Services;
using static PelriTia.Models.WeakReferenceMessages;

namespace PelriTia
{
	public partial class PelriTiaApp : Application
	{
		/// <summary>
		/// The app's services, for the views that are not created through DI.
		/// </summary>
		public static IServiceProvider serviceProvider;

		readonly INavigationService navigationService;

		public PelriTiaApp (IServiceProvider services, INavigationService navigationService)
		{
			serviceProvider = services;
			this.navigationService = navigationService;
			InitializeComponent ();
		}

		/// <summary>
		/// The shell is resolved only now, after the app's resources are loaded, because its XAML
		/// looks them up as it is built.
		/// </summary>
		protected override Window CreateWindow (IActivationState? activationState)
		{
			return new Window (serviceProvider.GetRequiredService<NSAppShell> ());
		}

		/// <summary>
		/// Refreshes the stored sign-in and returns to the root, where the shell's gates send a new
		/// user to the company or region choice.
		/// </summary>
		protected override void OnStart ()
		{
			_ = navigationService.InitializeAsync ();
		}

		protected override void OnResume ()
		{
			WeakReferenceMessenger.Default.Send (new LifecycleActivatedMessage ());
		}

		protected override async void OnAppLinkRequestReceived (Uri uri)
		{
			base.OnAppLinkRequestReceived (uri);
			navigationService.PendingUniversalLink = uri;
			await navigationService.ManagePendingAppLinks ();
		}
	}
}
