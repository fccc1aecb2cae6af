/*
 * Builds, in code, the view for one service-update notification: a date line, a header row with
 * icon, title and description, and a horizontally scrollable row of affected services. Converters
 * and item templates are looked up by key through the shared resource helper. The date and the
 * services row bind against the item itself, while the header rebinds to the item's
 * Details.ServiceUpdate.
 */
#pragma warning disable

using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace PelriTia.Views.Notifications;

public partial class NotificationsPage : ContentPage
{
	private object LoadServiceUpdateTemplate()
	{
		var dateLabel = new Label
		{
			Margin = new Thickness(0, 0, 0, -10),
			VerticalOptions = LayoutOptions.Start,
			HorizontalOptions = LayoutOptions.End,
			HorizontalTextAlignment = TextAlignment.End,
			StyleClass = new List<string>(3) { "Small", "Muted", "NoWrap" }
		};
		dateLabel.SetBinding(Label.TextProperty, new Binding("Date", converter: (IValueConverter)FindTemplateResource("HumanizeConverter")));

		var headerLayout = new StackLayout
		{
			Orientation = StackOrientation.Horizontal,
			Spacing = 15
		};
		// Title and Description below resolve against this nested object, not the notification
		// item.
		headerLayout.SetBinding(BindableObject.BindingContextProperty, new Binding("Details.ServiceUpdate"));

		headerLayout.Children.Add(new Image
		{
			Source = ImageSource.FromFile("ic_service_update_48_colour"),
			WidthRequest = 48,
			HeightRequest = 48,
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.Start
		});

		var textLayout = new StackLayout
		{
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.Center,
			Spacing = 2
		};

		var titleLabel = new Label
		{
			StyleClass = new List<string>(1) { "ListTitle" }
		};
		titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
		textLayout.Children.Add(titleLabel);

		var descriptionLabel = new Label
		{
			StyleClass = new List<string>(2) { "ListText", "NoWrap" }
		};
		descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
		textLayout.Children.Add(descriptionLabel);

		headerLayout.Children.Add(textLayout);

		// Transparent spacer that keeps the text from running into the right-most 75 units of the
		// row.
		headerLayout.Children.Add(new BoxView
		{
			BackgroundColor = Colors.Transparent,
			WidthRequest = 75
		});

		var servicesLayout = new HorizontalStackLayout();
		// The services row is not inside the header, so AffectedServices resolves against the
		// notification item.
		servicesLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("AffectedServices"));
		servicesLayout.SetValue(BindableLayout.ItemTemplateProperty, FindTemplateResource("AffectedServicesTemplate"));

		var servicesScroll = new ScrollView
		{
			Content = servicesLayout
		};

		var itemLayout = new StackLayout
		{
			BackgroundColor = Colors.White,
			Padding = new Thickness(15),
			Spacing = 0
		};
		itemLayout.Children.Add(dateLabel);
		itemLayout.Children.Add(headerLayout);
		itemLayout.Children.Add(servicesScroll);

		return itemLayout;
	}

	/// <summary>
	/// The page's own resources take precedence over application-wide ones; null comes back when
	/// neither has the key.
	/// </summary>
	private object FindTemplateResource(string key)
	{
		if (Resources.TryGetValue(key, out var value))
			return value;
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		return null;
	}
}
