using Microsoft.Maui.Controls;
namespace PelriTia
{
	public partial class NSAppShell : Shell
	{
		/// <summary>
		/// Shell for the NS app: stamps the shared view model with AppType.NS before binding, so
		/// the XAML bindings see the final type.
		/// </summary>
		public NSAppShell (PelriTia.Views.BaseShellViewModel vm)
		{
			InitializeComponent ();
			vm.AppType = PelriTia.Views.AppType.NS;
			BindingContext = vm;
		}

		/// <summary>
		/// Forwards navigation events to the view model after base handling; a
		/// non-BaseShellViewModel context is ignored.
		/// </summary>
		protected override void OnNavigated (ShellNavigatedEventArgs args)
		{
			base.OnNavigated (args);
			(BindingContext as PelriTia.Views.BaseShellViewModel)?.OnNavigated (args);
		}

		protected override void OnNavigating (ShellNavigatingEventArgs args)
		{
			base.OnNavigating (args);
			(BindingContext as PelriTia.Views.BaseShellViewModel)?.OnNavigating (args);
		}
	}
}
