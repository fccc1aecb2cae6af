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
			vm.navigationService.PrimaryActionMenu.CollectionChanged += (s, e) => ShowPrimaryActionMenu(vm.navigationService.PrimaryActionMenu);
		}

		readonly List<ToolbarItem> primaryActions = new();
		Page primaryActionsPage;

		/// <summary>
		/// The page's primary actions (NavigationService.SetActionMenuItems) are shown in the toolbar of
		/// the page that asked for them, the shown section's root page (not a page pushed over it), and
		/// taken off again when the menu is reset.
		/// </summary>
		void ShowPrimaryActionMenu(IEnumerable<MenuItem> items)
		{
			foreach (var item in primaryActions)
				primaryActionsPage?.ToolbarItems.Remove(item);
			primaryActions.Clear();
			primaryActionsPage = (CurrentItem?.CurrentItem?.CurrentItem as IShellContentController)?.Page;
			foreach (var item in items)
			{
				var action = new ToolbarItem { Text = item.Text, IconImageSource = item.IconImageSource, Command = item.Command, CommandParameter = item.CommandParameter, Order = ToolbarItemOrder.Secondary };
				primaryActions.Add(action);
				primaryActionsPage?.ToolbarItems.Add(action);
			}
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
