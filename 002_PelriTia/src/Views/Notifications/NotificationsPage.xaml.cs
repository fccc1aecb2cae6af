/*
 * Binds the notifications page to its view model and, for a logged-in user, adds a toolbar item
 * that runs the view model's notification settings command.
 */
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.Notifications;

public partial class NotificationsPage : ContentPage
{
	public NotificationsPage(NotificationsViewModel vm) : this()
	{
		BindingContext = vm;

		// Login state is checked only once, in the constructor, so the toolbar item does not
		// appear or vanish if login changes later.
		if (vm.authenticationService.IsLoggedIn)
        {
			var settingsButton = new ToolbarItem
			{
				Text = AppResources.SettingsAndInfo,
				IconImageSource = new FontImageSource
				{
					Color = Microsoft.Maui.Graphics.Color.Parse("White"),
					FontFamily = "FontAwesomeSolid",
					Glyph = "\uF085"
				},
				Command = vm.NotificationSettingsCommand
			};

			ToolbarItems.Add(settingsButton);
		}
	}
}
