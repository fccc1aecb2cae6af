/*
 * Builds, in code, the row template for a list of ticket fares on the booking confirmation page.
 * Each row shows the item's ticket name and fare name joined by a dash, with the fare's display
 * total in a second, equal-width column, and a one-unit-high separator line below.
 */
using Microsoft.Maui.Controls.Xaml;
using CommunityToolkit.Mvvm.ComponentModel;
using PelriTia.Models;
using PelriTia.Views.Tickets;

namespace PelriTia.Views.Bookings;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ConfirmBookingLegacyPage : ContentPage
{
    private DataTemplate CreateTicketFareTemplate()
    {
        // The factory runs for each row it creates, so every row gets its own spans, labels and
        // separator, and none are shared.
        return new DataTemplate(() =>
        {
            var fareText = new FormattedString();

            var ticketSpan = new Span();
            // Binding paths resolve against the row's item, which is its binding context.
            ticketSpan.SetBinding(Span.TextProperty, new Binding("Ticket.Name"));
            fareText.Spans.Add(ticketSpan);

            fareText.Spans.Add(new Span { Text = " - " });

            var fareSpan = new Span();
            fareSpan.SetBinding(Span.TextProperty, new Binding("Fare.Name"));
            fareText.Spans.Add(fareSpan);

            var nameLabel = new Label
            {
                StyleClass = new List<string> { "ListTilte", "Bold" },
                FormattedText = fareText
            };
            Grid.SetColumn(nameLabel, 0);

            var priceLabel = new Label
            {
                StyleClass = new List<string> { "ListText", "Muted", "Right" }
            };
            priceLabel.SetBinding(Label.TextProperty, new Binding("Fare.Price.DisplayTotal"));
            Grid.SetColumn(priceLabel, 1);

            // Two star columns split the width evenly: a 310-wide grid minus 10 spacing gives 150
            // per column.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)
                },
                ColumnSpacing = 10,
                Children = { nameLabel, priceLabel }
            };

            var content = new VerticalStackLayout
            {
                Padding = new Thickness(15),
                Children = { grid }
            };

            var separator = new BoxView
            {
                HeightRequest = 1
            };
            // Page resources are checked first, then application resources; if neither holds the
            // key, the separator keeps its default background.
            if (Resources.TryGetValue("ColorSeperator", out var separatorColor)
                || (Application.Current != null && Application.Current.Resources.TryGetValue("ColorSeperator", out separatorColor)))
            {
                separator.SetValue(VisualElement.BackgroundColorProperty, separatorColor);
            }

            // Zero spacing keeps the separator directly under the padded content.
            return new VerticalStackLayout
            {
                Spacing = 0,
                Children = { content, separator }
            };
        });
    }
}
