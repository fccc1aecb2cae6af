/*
 * Builds, in code, the card shown for an expired ticket in the tickets list. The card has a
 * bordered grid with two parts: the top row holds the ticket picture and price beside the status,
 * names, code and purchase date, and below a thin separator sits a tappable buy-again row. Most
 * bindings read the list item's own binding context. The claimed-date trigger and the tap command
 * bind through root to reach its BindingContext. Colours, fonts and converters are fetched with
 * FindResource while the tree is built.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using static Microsoft.Maui.ApplicationModel.Permissions;
using Application = Microsoft.Maui.Controls.Application;

namespace PelriTia.Views.Tickets
{
    public partial class MyTicketsPage : ContentPage
    {
        private sealed partial class TicketItemTemplateExpired
        {
            /// <summary>
            /// Creates a fresh element tree on each call: an outer grid with padding on every side
            /// except the top, wrapping the bordered content grid. Resources are read once, through
            /// SetValue and FindResource at build time, so a card already built keeps the values it
            /// got.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var outerGrid = new Grid { Padding = new Thickness(15d, 0d, 15d, 15d) };

                var border = new Border { StrokeThickness = 1d };
                border.SetValue(Border.StrokeProperty, FindResource("ColorSeperator"));

                // Column 0 sizes to the picture-and-price stack and column 1 takes the remaining
                // width. Row 0 holds the content, row 1 is one unit high for the separator, and
                // row 2 is a fixed 50-unit strip for buy again.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(GridLength.Star)
                    },
                    RowDefinitions =
                    {
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(new GridLength(1d)),
                        new RowDefinition(new GridLength(50d))
                    }
                };

                // Ticket picture and price
                var priceStack = new VerticalStackLayout { Margin = new Thickness(20d, 20d, 0d, 20d) };
                Grid.SetRow(priceStack, 0);
                Grid.SetColumn(priceStack, 0);

                var ticketImage = new Image
                {
                    WidthRequest = 54d,
                    HeightRequest = 54d,
                    Aspect = Aspect.AspectFill,
                    HorizontalOptions = LayoutOptions.Center
                };
                // The image path goes through the EnsureHttpConverter resource. If that key is
                // found nowhere, FindResource returns null, the cast of null succeeds, and the
                // binding simply runs without a converter.
                ticketImage.SetBinding(Image.SourceProperty, new Binding("Ticket.Image", converter: (IValueConverter)FindResource("EnsureHttpConverter")));
                priceStack.Children.Add(ticketImage);

                var priceLabel = new Label
                {
                    StyleClass = new List<string> { "TicketText", "Center", "Bold", "Uppercase" }
                };
                priceLabel.SetBinding(Label.TextProperty, new Binding("Ticket.Fare.Price.DisplayTotal"));
                // When the bound Total matches the trigger value 0, the setter replaces the
                // formatted DisplayTotal with the localised Free text. Any other total keeps the
                // bound text.
                priceLabel.Triggers.Add(new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("Ticket.Fare.Price.Total"),
                    Value = "0",
                    Setters = { new Setter { Property = Label.TextProperty, Value = AppResources.Free } }
                });
                priceStack.Children.Add(priceLabel);
                grid.Children.Add(priceStack);

                // Ticket details
                var detailsStack = new VerticalStackLayout { Spacing = 5d, Margin = new Thickness(20d) };
                Grid.SetRow(detailsStack, 0);
                Grid.SetColumn(detailsStack, 1);

                // The status badge is not bound: its text is always Expired on the muted colour.
                var statusBorder = new Border { StyleClass = new List<string> { "TicketStatus" } };
                statusBorder.SetValue(VisualElement.BackgroundColorProperty, FindResource("ColorTextMuted"));
                statusBorder.Content = new Label
                {
                    Text = AppResources.Expired,
                    StyleClass = new List<string> { "TicketStatus" }
                };
                detailsStack.Children.Add(statusBorder);

                var ticketNameLabel = new Label { StyleClass = new List<string> { "TicketTitle" } };
                ticketNameLabel.SetBinding(Label.TextProperty, new Binding("Ticket.Name"));
                detailsStack.Children.Add(ticketNameLabel);

                var fareNameLabel = new Label { StyleClass = new List<string> { "TicketTitle" } };
                fareNameLabel.SetBinding(Label.TextProperty, new Binding("Ticket.Fare.Name"));
                detailsStack.Children.Add(fareNameLabel);

                var ticketCodeLabel = new Label { StyleClass = new List<string> { "TicketText" } };
                // TicketCode and PurchasedDate are read from the item itself rather than from
                // Ticket. Each is wrapped in a localised format string.
                ticketCodeLabel.SetBinding(Label.TextProperty, new Binding("TicketCode", stringFormat: AppResources.TicketIdTitleStringFormat));
                detailsStack.Children.Add(ticketCodeLabel);

                var purchasedLabel = new Label { StyleClass = new List<string> { "TicketText" } };
                purchasedLabel.SetBinding(Label.TextProperty, new Binding("PurchasedDate", stringFormat: AppResources.PurchasedTitleStringFormat));
                // When the configuration flag reached through root's BindingContext equals True,
                // the setter swaps in a binding that uses the claimed format. The same date then
                // reads as claimed instead of purchased.
                purchasedLabel.Triggers.Add(new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("BindingContext.ConfigurationService.OPTION_HAS_ONLY_FREE_TICKETS", source: root),
                    Value = "True",
                    Setters =
                    {
                        new Setter
                        {
                            Property = Label.TextProperty,
                            Value = new Binding("PurchasedDate", stringFormat: AppResources.ClaimedTitleStringFormat)
                        }
                    }
                });
                detailsStack.Children.Add(purchasedLabel);
                grid.Children.Add(detailsStack);

                // Separator
                var separator = new BoxView();
                // Row 1 spans both columns, so the separator line runs the full card width.
                Grid.SetRow(separator, 1);
                Grid.SetColumnSpan(separator, 2);
                separator.SetValue(VisualElement.BackgroundColorProperty, FindResource("ColorSeperator"));
                grid.Children.Add(separator);

                // Buy again
                var buyAgainStack = new HorizontalStackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(15d),
                    Spacing = 10d
                };
                Grid.SetRow(buyAgainStack, 2);
                Grid.SetColumnSpan(buyAgainStack, 2);

                // The whole buy-again row is the tap target. The command comes from root's
                // BindingContext, while the parameter path "." passes the current list item, so
                // the command receives the ticket that was tapped.
                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TicketTapped_Command", source: root));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                buyAgainStack.GestureRecognizers.Add(tapGesture);

                var basketImage = new Image { WidthRequest = 24d, HeightRequest = 24d };
                // A path of "." with a fixed string as source hands the text fas, shopping-basket
                // to the FontAwesomeConverter. The primary colour is passed as the converter
                // parameter, and the converter's result becomes the image source.
                basketImage.SetBinding(Image.SourceProperty, new Binding(
                    ".",
                    converter: (IValueConverter)FindResource("FontAwesomeConverter"),
                    converterParameter: FindResource("ColorPrimary"),
                    source: "fas, shopping-basket"));
                buyAgainStack.Children.Add(basketImage);

                var buyAgainLabel = new Label
                {
                    Text = AppResources.BuyTicketAgain,
                    CharacterSpacing = 1d
                };
                buyAgainLabel.SetValue(Label.TextColorProperty, FindResource("ColorPrimary"));
                buyAgainLabel.SetValue(Label.FontFamilyProperty, FindResource("FontDefaultBold"));
                buyAgainStack.Children.Add(buyAgainLabel);
                grid.Children.Add(buyAgainStack);

                border.Content = grid;
                outerGrid.Children.Add(border);
                return outerGrid;
            }

            /// <summary>
            /// Checks root's own Resources first when root is a VisualElement, then the current
            /// application's Resources. It returns null when neither holds the key, and its callers
            /// use that null without checking.
            /// </summary>
            private object FindResource(string key)
            {
                if (root is VisualElement page && page.Resources.TryGetValue(key, out var pageValue))
                    return pageValue;
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                return null;
            }
        }
    }
}
