
/*
 * Builds the list-item template for a "scanned on" notification: a humanized date sits above a row
 * with a fixed icon, a sentence made from the item's user first name and stop name, and an empty
 * spacer. Each binding resolves against the item's binding context, so items need Date,
 * Details.User.FirstName and Details.Stop.Name.
 */
namespace PelriTia.Views.Notifications;

public partial class NotificationsPage : ContentPage
{
	private DataTemplate CreateScannedOnTemplate() => new DataTemplate(() =>
	{
		var container = new StackLayout
		{
			BackgroundColor = Colors.White,
			Padding = new Thickness(15),
			Spacing = 0
		};

		var dateLabel = new Label
		{
			Margin = new Thickness(0, 0, 0, -10),
			VerticalOptions = LayoutOptions.Start,
			HorizontalOptions = LayoutOptions.End,
			HorizontalTextAlignment = TextAlignment.End,
			StyleClass = new List<string> { "Small", "Muted", "NoWrap" }
		};
		// The converter is looked up each time an item is created, so the resource must be
		// resolvable by then.
		dateLabel.SetBinding(Label.TextProperty, new Binding("Date", converter: (IValueConverter)FindStaticResource("HumanizeConverter")));
		container.Children.Add(dateLabel);

		var row = new StackLayout
		{
			Orientation = StackOrientation.Horizontal,
			Spacing = 15
		};

		row.Children.Add(new Image
		{
			Source = ImageSource.FromFile("ic_dropoff_48_colour"),
			WidthRequest = 48,
			HeightRequest = 48,
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.Start
		});

		var textStack = new StackLayout
		{
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.Center,
			Spacing = 2
		};

		var userSpan = new Span();
		userSpan.SetBinding(Span.TextProperty, new Binding("Details.User.FirstName"));
		var stopSpan = new Span();
		stopSpan.SetBinding(Span.TextProperty, new Binding("Details.Stop.Name"));

		var formattedText = new FormattedString();
		formattedText.Spans.Add(userSpan);
		formattedText.Spans.Add(new Span { Text = " has scanned on at " });
		formattedText.Spans.Add(stopSpan);

		textStack.Children.Add(new Label
		{
			StyleClass = new List<string> { "ListTitle" },
			FormattedText = formattedText
		});
		row.Children.Add(textStack);

		// Reserves 75 units at the row's right end, so the expanding text stack stops short of the
		// edge.
		row.Children.Add(new BoxView
		{
			BackgroundColor = Colors.Transparent,
			WidthRequest = 75
		});

		container.Children.Add(row);
		return container;
	});
}
