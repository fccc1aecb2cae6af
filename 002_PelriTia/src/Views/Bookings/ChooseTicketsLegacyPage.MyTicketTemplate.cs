/*
 * Builds, in code, the row template for one MyTicketViewModel on the legacy ticket-choosing page:
 * a details column beside a single visible action button, with a separator underneath. Each row's
 * remove and use buttons bind to commands on the page's own view model, reached through the page
 * as binding source, and pass the row item as parameter. Converters and colors are looked up
 * through GetStaticResource, page resources first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using PelriTia.Models.BookingLegacy;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.Bookings;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ChooseTicketsLegacyPage : ContentPage
{
	public ChooseTicketsLegacyPage(ChooseTicketsLegacyViewModel vm)
	{
		InitializeComponent();
		// The ticket rows look the page up by this name to reach its commands.
		var scope = new Microsoft.Maui.Controls.Internals.NameScope();
		((Microsoft.Maui.Controls.Internals.INameScope)scope).RegisterName(nameof(CurrentPage), this);
		Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(this, scope);
		// Set after the name scope is registered, so the page-level bindings in the row template
		// find the view model on the page.
		BindingContext = vm;
	}

	// Row template for a MyTicketViewModel.
	private DataTemplate CreateMyTicketTemplate()
	{
		// The factory runs once per realized row, so every control and binding here is created
		// fresh for each item.
		return new DataTemplate(() =>
		{
			var nameSpan = new Span();
			nameSpan.SetBinding(Span.TextProperty, new Binding("Details.Name"));

			var fareSpan = new Span();
			fareSpan.SetBinding(Span.TextProperty, new Binding("Details.Fare"));

			// Title reads as Name, a literal " - ", then Fare, each span bound separately on the
			// row item.
			var titleText = new FormattedString();
			titleText.Spans.Add(nameSpan);
			titleText.Spans.Add(new Span { Text = " - " });
			titleText.Spans.Add(fareSpan);

			var titleLabel = new Label
			{
				StyleClass = new List<string> { "ListTilte", "Bold" },
				FormattedText = titleText
			};

			var ticketIdLabel = new Label
			{
				StyleClass = new List<string> { "ListText" }
			};
			// The ticket code is inserted into the localized format string from AppResources.
			ticketIdLabel.SetBinding(Label.TextProperty, new Binding("UniqueCode", stringFormat: AppResources.TicketIdTitleStringFormat));

			var tripsLabel = new Label
			{
				StyleClass = new List<string> { "Primary" }
			};
			tripsLabel.SetBinding(Label.TextProperty, new Binding("Activations.Remaining",
				converter: (IValueConverter)GetStaticResource("TripsRemainingConverter")));
			// Visibility uses Activations.Total with the parameter "x>0", while the text shows
			// Activations.Remaining.
			tripsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Activations.Total",
				converter: (IValueConverter)GetStaticResource("MathExpressionConverter"),
				converterParameter: "x>0"));

			var detailsLayout = new VerticalStackLayout
			{
				Spacing = 0,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			Grid.SetColumn(detailsLayout, 0);
			detailsLayout.Children.Add(titleLabel);
			detailsLayout.Children.Add(ticketIdLabel);
			detailsLayout.Children.Add(tripsLabel);

			var removeButton = new Button
			{
				Text = "Remove",
				VerticalOptions = LayoutOptions.Center,
				StyleClass = new List<string> { "Danger" }
			};
			Grid.SetColumn(removeButton, 1);
			// Source is the page, so the path goes through its BindingContext to the view model
			// rather than to the row item.
			removeButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.RemoveMyTicketCommand", source: this));
			// "." passes the row's MyTicketViewModel itself as the command argument.
			removeButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
			removeButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsInCart"));

			var useButton = new Button
			{
				Text = "Use ticket",
				VerticalOptions = LayoutOptions.Center,
				StyleClass = new List<string> { "Outline" }
			};
			Grid.SetColumn(useButton, 1);
			useButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.AddMyTicketCommand", source: this));
			useButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
			// Shares column 1 with the remove button; IsInCart, inverted here, decides which of
			// the two is shown.
			useButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsInCart",
				converter: (IValueConverter)GetStaticResource("BoolInverseConverter")));

			// Star column takes the remaining width for details; Auto column sizes to the button.
			var grid = new Grid
			{
				ColumnDefinitions = new ColumnDefinitionCollection(
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(GridLength.Auto)),
				ColumnSpacing = 10
			};
			grid.Children.Add(detailsLayout);
			grid.Children.Add(removeButton);
			grid.Children.Add(useButton);

			var paddedLayout = new VerticalStackLayout
			{
				Padding = new Thickness(15)
			};
			paddedLayout.Children.Add(grid);

			var separator = new BoxView
			{
				HeightRequest = 1
			};
			separator.SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("ColorSeperator"));

			var rowLayout = new VerticalStackLayout
			{
				Spacing = 0
			};
			rowLayout.Children.Add(paddedLayout);
			rowLayout.Children.Add(separator);

			return rowLayout;
		});
	}

	private object GetStaticResource(string key)
	{
		// Page-level entries override application-level ones with the same key; a key in neither
		// makes the application indexer throw.
		if (Resources.TryGetValue(key, out var value))
			return value;
		return Application.Current.Resources[key];
	}
}
