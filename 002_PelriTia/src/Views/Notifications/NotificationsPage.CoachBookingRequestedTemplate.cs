/*
 * Builds the list-item template for a notification saying the user requested to book a coach: a
 * white card with a humanized date above a row holding an icon, a fixed title and a spacer. The
 * date binds to each item's Date through a converter looked up by key in the page's resources,
 * then the application's.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using PelriTia.Models;

namespace PelriTia.Views.Notifications
{
	public partial class NotificationsPage : ContentPage
	{
		private DataTemplate CreateCoachBookingRequestedTemplate()
		{
			// The factory runs each time the template is used, so every item gets its own
			// controls.
			return new DataTemplate(() =>
			{
				var dateLabel = new Label
				{
					Margin = new Thickness(0, 0, 0, -10),
					VerticalOptions = LayoutOptions.Start,
					HorizontalOptions = LayoutOptions.End,
					HorizontalTextAlignment = TextAlignment.End,
					StyleClass = new List<string> { "Small", "Muted", "NoWrap" }
				};
				dateLabel.SetBinding(Label.TextProperty,
					new Binding(nameof(NotificationItem.Date), converter: FindValueConverter("HumanizeConverter")));

				var coachImage = new Image
				{
					Source = ImageSource.FromFile("ic_book_coach_48_colour"),
					WidthRequest = 48,
					HeightRequest = 48,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Start
				};

				var titleLabel = new Label
				{
					Text = "You requested to book a coach",
					StyleClass = new List<string> { "ListTitle" }
				};

				var textStack = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Center,
					Spacing = 2
				};
				textStack.Children.Add(titleLabel);

				// A transparent 75-wide box keeps the title clear of the row's right end.
				var spacer = new BoxView
				{
					BackgroundColor = Colors.Transparent,
					WidthRequest = 75
				};

				var contentRow = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Spacing = 15
				};
				contentRow.Children.Add(coachImage);
				contentRow.Children.Add(textStack);
				contentRow.Children.Add(spacer);

				var card = new StackLayout
				{
					BackgroundColor = Colors.White,
					Padding = new Thickness(15),
					Spacing = 0
				};
				card.Children.Add(dateLabel);
				card.Children.Add(contentRow);

				return card;
			});
		}

		private IValueConverter FindValueConverter(string key)
		{
			// Page resources win over application ones with the same key; a missing Application
			// counts as not found, and a non-converter value also yields null.
			if (Resources.TryGetValue(key, out var value)
				|| (Application.Current?.Resources.TryGetValue(key, out value) ?? false))
				return value as IValueConverter;
			return null;
		}
	}
}
