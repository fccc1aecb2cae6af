/*
 * Builds, in code, the visual tree for one purchased-ticket row: image and price on the left,
 * ticket text on the right, a booked/activated strip, and an action bar with gift and activate
 * buttons. Most bindings resolve against the row's item, while commands and configuration flags
 * come from the page's view model through source bindings to the element named "CurrentPage" found
 * under root. Resources are looked up in root's dictionary first, then in the application's.
 * Visibility, text and colours change through triggers on IsRecent, IsMultiTrip,
 * DateCanActivateState and HasActivationsRemaining, not through code.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.Views._Templates;

namespace PelriTia.Views.Tickets;

public partial class MyTicketsPage : ContentPage
{
    private sealed partial class TicketItemTemplate {
        /// <summary>
        /// Each call creates a new, independent element tree, so every row gets its own controls
        /// and bindings. The result is typed as object, but it is always a Grid.
        /// </summary>
        internal object LoadDataTemplate()
        {
            // Stays null when root is null or has no element named "CurrentPage". It is the source
            // for every binding that reaches the page's BindingContext: the gift and activate
            // commands and the configuration flags.
            var currentPage = root?.FindByName<object>("CurrentPage");
            // Looked up once and shared by the gift and activate icons. The as cast gives null if
            // the key is missing or is not an IValueConverter.
            var fontAwesomeConverter = FindResource("FontAwesomeConverter") as IValueConverter;

            // ticket image
            var ticketImage = new Image {
                WidthRequest = 54,
                HeightRequest = 54,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Center
            };
            // The image path is passed through the converter stored under "EnsureHttpConverter"
            // before it becomes the image source.
            ticketImage.SetBinding(Image.SourceProperty, new Binding("Ticket.Image", converter: FindResource("EnsureHttpConverter") as IValueConverter));

            // price
            var priceLabel = new Label {
                StyleClass = new List<string> { "TicketText", "Center", "Bold", "Uppercase" },
                Triggers = {
                    new DataTrigger(typeof(Label)) {
                        // While Total matches "0", this trigger sets the text to
                        // AppResources.Free, in place of the DisplayTotal binding set below.
                        Binding = new Binding("Ticket.Fare.Price.Total"),
                        Value = "0",
                        Setters = {
                            new Setter {
                                Property = Label.TextProperty,
                                Value = AppResources.Free
                            }
                        }
                    }
                }
            };
            // Normal case: the label shows the formatted total, unless the free-ticket trigger
            // above applies.
            priceLabel.SetBinding(Label.TextProperty, new Binding("Ticket.Fare.Price.DisplayTotal"));

            // The right margin is 0 because textStack's own 20-unit margin already gives the gap
            // between the two columns.
            var imageStack = new VerticalStackLayout {
                Margin = new Thickness(20, 20, 0, 20),
                Children = { ticketImage, priceLabel }
            };

            // ticket_title
            var titleLabel = new Label { StyleClass = new List<string> { "TicketTitle" } };
            titleLabel.SetBinding(Label.TextProperty, new Binding("Ticket.Name"));

            var fareLabel = new Label { StyleClass = new List<string> { "TicketTitle" } };
            fareLabel.SetBinding(Label.TextProperty, new Binding("Ticket.Fare.Name"));

            var codeLabel = new Label { StyleClass = new List<string> { "TicketText" } };
            // TicketCode is shown inside the localized format string, not on its own.
            codeLabel.SetBinding(Label.TextProperty, new Binding("TicketCode", stringFormat: AppResources.TicketIdTitleStringFormat));

            var purchasedLabel = new Label {
                StyleClass = new List<string> { "TicketText" },
                Triggers = {
                    new DataTrigger(typeof(Label)) {
                        // This is a page-level flag, not a row property. When it matches "True",
                        // the setter swaps in a second binding to the same PurchasedDate, using
                        // the claimed wording instead of the purchased wording.
                        Binding = new Binding("BindingContext.ConfigurationService.OPTION_HAS_ONLY_FREE_TICKETS", source: currentPage),
                        Value = "True",
                        Setters = {
                            new Setter {
                                Property = Label.TextProperty,
                                Value = new Binding("PurchasedDate", stringFormat: AppResources.ClaimedTitleStringFormat)
                            }
                        }
                    }
                }
            };
            purchasedLabel.SetBinding(Label.TextProperty, new Binding("PurchasedDate", stringFormat: AppResources.PurchasedTitleStringFormat));

            var tripsRemainingLabel = new Label {
                FontAttributes = FontAttributes.Bold,
                StyleClass = new List<string> { "TicketTitle" }
            };
            // The raw remaining count goes through the converter found under
            // "TripsRemainingConverter". The label is hidden whenever HasActivationsRemaining is
            // false.
            tripsRemainingLabel.SetBinding(Label.TextProperty, new Binding("Activations.ActivationsRemaining", converter: FindResource("TripsRemainingConverter") as IValueConverter));
            tripsRemainingLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasActivationsRemaining"));

            var textStack = new VerticalStackLayout {
                Spacing = 5,
                Margin = new Thickness(20),
                Children = { titleLabel, fareLabel, codeLabel, purchasedLabel, tripsRemainingLabel }
            };

            var giftTap = new TapGestureRecognizer();
            // The command lives on the page's view model, not on the row. The "." parameter passes
            // the whole row item, so the command knows which ticket was tapped.
            giftTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.GiftTicket_Command", source: currentPage));
            giftTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var giftImage = new Image {
                WidthRequest = 24,
                HeightRequest = 24,
                Triggers = {
                    new DataTrigger(typeof(Image)) {
                        // When IsRecent matches, the icon is redrawn with the "White" parameter
                        // instead of ColorPrimary. This keeps it readable on the primary-coloured
                        // background that recent rows get.
                        Binding = new Binding("IsRecent"),
                        Value = "true",
                        Setters = {
                            new Setter {
                                Property = Image.SourceProperty,
                                Value = new Binding(".", converter: fontAwesomeConverter, converterParameter: "White", source: "fas, gift")
                            }
                        }
                    }
                }
            };
            // The path is "." and the source is the constant "fas, gift", so the converter
            // receives that string as its value. The colour arrives as the converter parameter.
            giftImage.SetBinding(Image.SourceProperty, new Binding(".", converter: fontAwesomeConverter, converterParameter: FindResource("ColorPrimary"), source: "fas, gift"));

            // The text is a fixed literal, not a localized resource. It turns white for recent
            // rows, matching the icon.
            var giftLabel = new Label {
                Text = "GIFT",
                StyleClass = new List<string> { "Bold", "Uppercase", "Primary" },
                VerticalOptions = LayoutOptions.Center,
                Triggers = {
                    new DataTrigger(typeof(Label)) {
                        Binding = new Binding("IsRecent"),
                        Value = "true",
                        Setters = {
                            new Setter {
                                Property = Label.TextColorProperty,
                                Value = Colors.White
                            }
                        }
                    }
                }
            };

            // Hidden by default. The MultiTrigger shows it only when both conditions match at the
            // same time: the page's FEATURE_GIFTING flag and the row's IsTraveller.
            var giftStack = new HorizontalStackLayout {
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(15),
                Spacing = 10,
                IsVisible = false,
                Triggers = {
                    new MultiTrigger(typeof(HorizontalStackLayout)) {
                        Conditions = {
                            new BindingCondition { Binding = new Binding("BindingContext.ConfigurationService.FEATURE_GIFTING", source: currentPage), Value = "True" },
                            new BindingCondition { Binding = new Binding("IsTraveller"), Value = "True" }
                        },
                        Setters = {
                            new Setter {
                                Property = VisualElement.IsVisibleProperty,
                                Value = true
                            }
                        }
                    }
                },
                GestureRecognizers = { giftTap },
                Children = { giftImage, giftLabel }
            };

            var activateTap = new TapGestureRecognizer();
            // The tap recognizer is on the whole activate strip, so a tap anywhere in it sends the
            // row item to the page's TicketTapped_Command.
            activateTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TicketTapped_Command", source: currentPage));
            activateTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var activateImage = new Image {
                WidthRequest = 24,
                HeightRequest = 24
            };
            activateImage.SetBinding(Image.SourceProperty, new Binding(".", converter: fontAwesomeConverter, converterParameter: "White", source: "fas, check-circle"));

            var activateLabel = new Label {
                Text = AppResources.ActivateTicket,
                StyleClass = new List<string> { "Bold", "Uppercase", "White" },
                VerticalOptions = LayoutOptions.Center,
                Triggers = {
                    new DataTrigger(typeof(Label)) {
                        // Multi-trip tickets say ActivateTrip instead of ActivateTicket.
                        Binding = new Binding("IsMultiTrip"),
                        Value = "True",
                        Setters = {
                            new Setter {
                                Property = Label.TextProperty,
                                Value = AppResources.ActivateTrip
                            }
                        }
                    }
                }
            };

            var activateStack = new VerticalStackLayout {
                Padding = new Thickness(15),
                BackgroundColor = FindResource("ColorPrimary") as Color,
                GestureRecognizers = { activateTap },
                Children = {
                    new HorizontalStackLayout {
                        Spacing = 10,
                        HorizontalOptions = LayoutOptions.Center,
                        Children = { activateImage, activateLabel }
                    }
                }
            };

            // The gift column sizes to its content and the activate strip fills the remaining
            // width.
            var actionGrid = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            actionGrid.Add(giftStack, 0, 0);
            actionGrid.Add(activateStack, 1, 0);

            // Hidden by default. Row 0 is a 1-unit separator and row 1 holds the action bar. The
            // first trigger shows the grid when DateCanActivateState matches "OK". The second sets
            // IsVisible back to false when HasActivationsRemaining matches "False". The third
            // tints the background for recent rows.
            var expandGrid = new Grid {
                IsVisible = false,
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(1) },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Triggers = {
                    new DataTrigger(typeof(Grid)) {
                        Binding = new Binding("DateCanActivateState"),
                        Value = "OK",
                        Setters = {
                            new Setter { Property = VisualElement.IsVisibleProperty, Value = true }
                        }
                    },
                    new DataTrigger(typeof(Grid)) {
                        Binding = new Binding("HasActivationsRemaining"),
                        Value = "False",
                        Setters = {
                            new Setter { Property = VisualElement.IsVisibleProperty, Value = false }
                        }
                    },
                    new DataTrigger(typeof(Grid)) {
                        Binding = new Binding("IsRecent"),
                        Value = "true",
                        Setters = {
                            new Setter { Property = VisualElement.BackgroundColorProperty, Value = FindResource("ColorPrimary") }
                        }
                    }
                }
            };
            // The separator fills the 1-unit-high row, drawing a thin line above the actions.
            expandGrid.Add(new BoxView { BackgroundColor = FindResource("ColorSeperator") as Color }, 0, 0);
            expandGrid.Add(actionGrid, 0, 1);

            // The three auto-height rows hold the summary (image and text), the booked/activated
            // strip, and the action area.
            var contentGrid = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            contentGrid.Add(imageStack, 0, 0);
            contentGrid.Add(textStack, 1, 0);

            var activatedBookedTickets = new ActivatedBookedTickets(); // Activated | Booked
            // Placed in column 0, then spread across both columns, so it runs the full width under
            // the image and text.
            contentGrid.Add(activatedBookedTickets, 0, 1);
            Grid.SetColumnSpan(activatedBookedTickets, 2);

            contentGrid.Add(expandGrid, 0, 2);
            Grid.SetColumnSpan(expandGrid, 2);

            // This message sits in the same cell as expandGrid and overlays it. InputTransparent
            // lets taps pass through to the gift and activate buttons underneath.
            var dateStateMessage = new DateCanActivateStateMessage { InputTransparent = true }; // date state message
            contentGrid.Add(dateStateMessage, 0, 2);
            Grid.SetColumnSpan(dateStateMessage, 2);

            // The 1-unit outline uses the same separator colour as the line inside expandGrid.
            var border = new Border {
                Stroke = FindResource("ColorSeperator") as Color,
                StrokeThickness = 1,
                Content = contentGrid
            };

            // The outer grid is transparent and turns white only for recent rows. The inner
            // padding of 15 on the sides and bottom, with none on top, keeps bordered rows apart
            // in the list.
            return new Grid {
                BackgroundColor = Colors.Transparent,
                Triggers = {
                    new DataTrigger(typeof(Grid)) {
                        Binding = new Binding("IsRecent"),
                        Value = "true",
                        Setters = {
                            new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.White }
                        }
                    }
                },
                Children = {
                    new Grid {
                        Padding = new Thickness(15, 0, 15, 15),
                        Children = { border }
                    }
                }
            };
        }

        /// <summary>
        /// Looks in root's own resources first, but only when root is a VisualElement, and then in
        /// Application.Current's resources. It returns null when neither has the key, so callers
        /// using as casts get null converters or colours.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (root is VisualElement page && page.Resources.TryGetValue(key, out value))
                return value;
            return Application.Current.Resources.TryGetValue(key, out value) ? value : null;
        }
    }
}
