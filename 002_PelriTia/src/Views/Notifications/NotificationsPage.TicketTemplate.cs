/*
 * Builds the view for one ticket-expiry notification item in code. It creates a white padded stack
 * with a right-aligned date label bound to the item's Date, above a horizontal row holding a 48×48
 * icon, two fixed lines of text and a transparent spacer. LoadDataTemplate returns that root
 * layout as an object, and FindConverter resolves the date converter by key from root's resources
 * first, then from the application's.
 */
#nullable disable

using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace PelriTia.Views.Notifications {
    public partial class NotificationsPage : ContentPage {
        private sealed partial class TicketTemplateLoader {
            internal object LoadDataTemplate() {
                var layout = new StackLayout {
                    BackgroundColor = Colors.White,
                    Padding = new Thickness(15),
                    Spacing = 0
                };

                var dateLabel = new Label {
                    Margin = new Thickness(0, 0, 0, -10),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.End,
                    StyleClass = new List<string> { "Small", "Muted", "NoWrap" }
                };
                // If FindConverter finds nothing, the binding gets a null converter and shows Date
                // without conversion.
                dateLabel.SetBinding(Label.TextProperty, new Binding("Date", converter: FindConverter("HumanizeConverter")));
                layout.Children.Add(dateLabel);

                var row = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 15
                };

                row.Children.Add(new Image {
                    Source = ImageSource.FromFile("ic_mticket_expire_48_colour"),
                    WidthRequest = 48,
                    HeightRequest = 48,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start
                });

                var textStack = new StackLayout {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 2
                };
                textStack.Children.Add(new Label {
                    Text = "Your M-ticket is about to expire",
                    StyleClass = new List<string> { "ListTitle" }
                });
                textStack.Children.Add(new Label {
                    Text = "Tap here to buy again",
                    StyleClass = new List<string> { "ListText" }
                });
                row.Children.Add(textStack);

                // Reserves 75 units of empty width at the row's right end, narrowing the space
                // left for the text stack.
                row.Children.Add(new BoxView {
                    BackgroundColor = Colors.Transparent,
                    WidthRequest = 75
                });

                layout.Children.Add(row);
                return layout;
            }

            private IValueConverter FindConverter(string key) {
                // A resource found under the key that is not an IValueConverter yields null here,
                // and application resources are then not searched.
                if (root != null && root.Resources.TryGetValue(key, out var value))
                    return value as IValueConverter;
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value as IValueConverter;
                return null;
            }
        }
    }
}
