/*
 * Builds in code the item template for an existing-ticket row: a bold title joining the ticket's
 * name and fare, the ticket code on the right, and a thin separator below. Each row binds
 * Details.Name, Details.Fare and UniqueCode on its item, and takes the separator color from the
 * page's resources or else the application's.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
namespace PelriTia.Views.Bookings;
public partial class ConfirmBookingLegacyPage : ContentPage
{
    private DataTemplate CreateExistingTicketTemplate()
    {
        // The factory runs for each realized item, so every row gets its own controls, and the
        // bindings resolve against that item.
        return new DataTemplate(() =>
        {
            var nameSpan = new Span();
            nameSpan.SetBinding(Span.TextProperty, new Binding("Details.Name"));

            var separatorSpan = new Span { Text = " - " };

            var fareSpan = new Span();
            fareSpan.SetBinding(Span.TextProperty, new Binding("Details.Fare"));

            // The three spans share one label, so name and fare render together, for example "Name
            // - Fare".
            var formattedText = new FormattedString();
            formattedText.Spans.Add(nameSpan);
            formattedText.Spans.Add(separatorSpan);
            formattedText.Spans.Add(fareSpan);

            var titleLabel = new Label
            {
                StyleClass = new List<string> { "ListTilte", "Bold" },
                FormattedText = formattedText
            };
            Grid.SetColumn(titleLabel, 0);

            var codeLabel = new Label
            {
                StyleClass = new List<string> { "ListText", "Muted", "Right" },
                VerticalTextAlignment = TextAlignment.Center
            };
            // The code is passed through the localized format string, so its wording can vary by
            // language without code changes.
            codeLabel.SetBinding(Label.TextProperty, new Binding("UniqueCode", stringFormat: AppResources.ExistingTicketIdFormat));
            Grid.SetColumn(codeLabel, 1);

            // Two star columns split the width equally between title and code, with 10 units
            // between them.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)),
                ColumnSpacing = 10d
            };
            grid.Children.Add(titleLabel);
            grid.Children.Add(codeLabel);

            var content = new VerticalStackLayout
            {
                Padding = new Thickness(15d)
            };
            content.Children.Add(grid);

            object separatorColor;
            // Page resources win, and the application lookup runs only when the page lacks the
            // key.
            if (!Resources.TryGetValue("ColorSeperator", out separatorColor))
            {
                Application.Current?.Resources.TryGetValue("ColorSeperator", out separatorColor);
            }

            var separator = new BoxView
            {
                HeightRequest = 1d
            };
            separator.SetValue(VisualElement.BackgroundColorProperty, separatorColor);

            // Zero spacing keeps the separator flush under the padded content.
            var root = new VerticalStackLayout
            {
                Spacing = 0d
            };
            root.Children.Add(content);
            root.Children.Add(separator);
            return root;
        });
    }
}
