/*
 * Builds the notification list item as a DataTemplate whose factory creates a new view tree for
 * each item. Each tree has a right-aligned humanized date above a horizontal row holding an icon,
 * subject and message text, and a spacer. The date binds to the item itself, while the row binds
 * to the item's Content.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace PelriTia.Views.Notifications;

public partial class NotificationsPage : ContentPage
{
	/// <summary>
	/// Builds the list item shown for each notification.
	/// </summary>
	private DataTemplate CreateNotificationTemplate()
	{
		return new DataTemplate(() =>
		{
			// The converter is looked up each time an item is built, in the page's resources and
			// then the application's; if it is absent or not an IValueConverter, the binding has
			// no converter and shows the raw Date.
			object? humanizeConverter = null;
			if (!Resources.TryGetValue("HumanizeConverter", out humanizeConverter))
				Application.Current?.Resources.TryGetValue("HumanizeConverter", out humanizeConverter);

			// The -10 bottom margin pulls the content row up, so it overlaps the date line.
			var dateLabel = new Label
			{
				Margin = new Thickness(0, 0, 0, -10),
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.End,
				HorizontalTextAlignment = TextAlignment.End,
				StyleClass = new System.Collections.Generic.List<string>(3) { "Small", "Muted", "NoWrap" }
			};
			dateLabel.SetBinding(Label.TextProperty, new Binding("Date", converter: humanizeConverter as IValueConverter));

			var icon = new Image
			{
				Source = ImageSource.FromFile("settings_icon"),
				WidthRequest = 48,
				HeightRequest = 48,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start
			};

			var subjectLabel = new Label
			{
				StyleClass = new System.Collections.Generic.List<string>(1) { "ListTitle" }
			};
			subjectLabel.SetBinding(Label.TextProperty, new Binding("Subject"));

			var messageLabel = new Label
			{
				StyleClass = new System.Collections.Generic.List<string>(1) { "ListText" },
				MaxLines = 2,
				LineBreakMode = LineBreakMode.TailTruncation
			};
			// Two lines with tail truncation keep each item's height bounded for long messages.
			messageLabel.SetBinding(Label.TextProperty, new Binding("Message"));

			var textStack = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				Spacing = 2
			};
			textStack.Children.Add(subjectLabel);
			textStack.Children.Add(messageLabel);

			// A transparent box 75 wide keeps the text clear of the row's right end.
			var spacer = new BoxView
			{
				BackgroundColor = Colors.Transparent,
				WidthRequest = 75
			};

			var contentStack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 15
			};
			// With BindingContext set to Content, the Subject and Message bindings resolve against
			// that nested object.
			contentStack.SetBinding(BindableObject.BindingContextProperty, new Binding("Content"));
			contentStack.Children.Add(icon);
			contentStack.Children.Add(textStack);
			contentStack.Children.Add(spacer);

			var root = new StackLayout
			{
				BackgroundColor = Colors.White,
				Padding = new Thickness(15),
				Spacing = 0
			};
			root.Children.Add(dateLabel);
			root.Children.Add(contentStack);

			return root;
		});
	}
}
