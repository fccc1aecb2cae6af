/*
 * Builds the view for one paused ticket in a list as a tappable bordered card. The card's image,
 * price and details are dimmed, two pause bars sit over its top row, and a notice row below reads
 * as paused with a resume prompt. LoadDataTemplate creates the inner controls first, then wraps
 * them outward and returns the outermost stack. Most bindings resolve against the item's binding
 * context, but the tap command and the free-tickets option bind through the page element.
 * FindResource supplies colours and converters, checking root's resources before the application's
 * and returning null when neither has the key.
 */
namespace PelriTia.Views.Tickets;

using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using PelriTia.Resources.StringResources;

public partial class MyTicketsPage : ContentPage
{
    private sealed partial class TicketItemTemplatePaused
    {
        internal object LoadDataTemplate()
        {
            // Uses the element named "CurrentPage" under root; when that lookup yields null the
            // root itself is used. Every binding below that sets this as its source reads from the
            // page rather than from the ticket item.
            object currentPage = root?.FindByName<Element>("CurrentPage") ?? root;

            var tapGestureRecognizer = new TapGestureRecognizer();
            // The path starts at BindingContext because the source is the page element, so the
            // command comes from the page's context and not from the ticket.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TicketTapped_Command", source: currentPage));
            // "." passes the item's whole binding context as the parameter, which tells the shared
            // page command which ticket was tapped.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var layout = new VerticalStackLayout
            {
                Spacing = 0
            };
            // The recognizer is on the outermost layout, so a tap anywhere on the card, the paused
            // notice included, fires the command.
            layout.GestureRecognizers.Add(tapGestureRecognizer);

            var outerGrid = new Grid
            {
                BackgroundColor = Colors.Transparent
            };

            var paddingGrid = new Grid
            {
                Padding = new Thickness(15D, 0D, 15D, 15D)
            };

            var border = new Border
            {
                StrokeThickness = 1.0D
            };
            // If the "ColorSeperator" key is in neither dictionary, FindResource returns null and
            // that null is stored as the stroke.
            border.SetValue(Border.StrokeProperty, FindResource("ColorSeperator"));

            var contentGrid = new Grid();
            // Column 0 sizes to the image and price stack and column 1 takes the remaining width
            // for details. Row 0 holds the card body and row 1 holds the paused notice.
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Image and price column
            var imageStack = new VerticalStackLayout
            {
                Margin = new Thickness(20D, 20D, 0D, 20D),
                Opacity = 0.3D
            };
            Grid.SetRow(imageStack, 0);
            Grid.SetColumn(imageStack, 0);

            var ticketImage = new Image
            {
                WidthRequest = 54.0D,
                HeightRequest = 54.0D,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Center
            };
            // When no resource has the "EnsureHttpConverter" key, or it is not an IValueConverter,
            // the cast yields null and the image path is bound unconverted.
            ticketImage.SetBinding(Image.SourceProperty, new Binding("Ticket.Image", converter: FindResource("EnsureHttpConverter") as IValueConverter));
            imageStack.Children.Add(ticketImage);

            var priceLabel = new Label
            {
                StyleClass = new List<string> { "TicketText", "Center", "Bold", "Uppercase" }
            };
            priceLabel.SetBinding(Label.TextProperty, new Binding("Ticket.Fare.Price.DisplayTotal"));
            // While Ticket.Fare.Price.Total matches "0", the setter replaces the DisplayTotal text
            // with the localized free wording. When it stops matching, the label's text comes from
            // the binding again.
            var freeTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Ticket.Fare.Price.Total"),
                Value = "0"
            };
            freeTrigger.Setters.Add(new Setter
            {
                Property = Label.TextProperty,
                Value = AppResources.Free
            });
            priceLabel.Triggers.Add(freeTrigger);
            imageStack.Children.Add(priceLabel);

            contentGrid.Children.Add(imageStack);

            // Details column
            var detailsStack = new VerticalStackLayout
            {
                Spacing = 5.0D,
                Margin = new Thickness(20D),
                Opacity = 0.3D
            };
            Grid.SetRow(detailsStack, 0);
            Grid.SetColumn(detailsStack, 1);

            var nameLabel = new Label
            {
                StyleClass = new List<string> { "TicketTitle" }
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("Ticket.Name"));
            detailsStack.Children.Add(nameLabel);

            var fareLabel = new Label
            {
                StyleClass = new List<string> { "TicketTitle" }
            };
            fareLabel.SetBinding(Label.TextProperty, new Binding("Ticket.Fare.Name"));
            detailsStack.Children.Add(fareLabel);

            var codeLabel = new Label
            {
                StyleClass = new List<string> { "TicketText" }
            };
            // The localized format string wraps TicketCode, so the label shows the code inside
            // that resource's wording.
            codeLabel.SetBinding(Label.TextProperty, new Binding("TicketCode", stringFormat: AppResources.TicketIdTitleStringFormat));
            detailsStack.Children.Add(codeLabel);

            var purchasedLabel = new Label
            {
                StyleClass = new List<string> { "TicketText" }
            };
            purchasedLabel.SetBinding(Label.TextProperty, new Binding("PurchasedDate", stringFormat: AppResources.PurchasedTitleStringFormat));
            // This binding reads the option from the page's context, not from the ticket. When it
            // matches "True", the setter swaps in a second binding on the same PurchasedDate using
            // the claimed wording.
            var claimedTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("BindingContext.ConfigurationService.OPTION_HAS_ONLY_FREE_TICKETS", source: currentPage),
                Value = "True"
            };
            claimedTrigger.Setters.Add(new Setter
            {
                Property = Label.TextProperty,
                Value = new Binding("PurchasedDate", stringFormat: AppResources.ClaimedTitleStringFormat)
            });
            purchasedLabel.Triggers.Add(claimedTrigger);
            detailsStack.Children.Add(purchasedLabel);

            var activationsLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                StyleClass = new List<string> { "TicketTitle" }
            };
            // The remaining count is turned into text by the resource keyed
            // "TripsRemainingConverter". Visibility is a separate item flag, so the text can be
            // set yet hidden.
            activationsLabel.SetBinding(Label.TextProperty, new Binding("Activations.ActivationsRemaining", converter: FindResource("TripsRemainingConverter") as IValueConverter));
            activationsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasActivationsRemaining"));
            detailsStack.Children.Add(activationsLabel);

            var activatedLabel = new Label
            {
                StyleClass = new List<string> { "TicketText" }
            };
            activatedLabel.SetBinding(Label.TextProperty, new Binding("ActivatedDate", stringFormat: AppResources.ActivatedDateTitleStringFormat));
            // Text and visibility both derive from ActivatedDate. Visibility goes through the
            // converter keyed "NullToBoolConverter".
            activatedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ActivatedDate", converter: FindResource("NullToBoolConverter") as IValueConverter));
            detailsStack.Children.Add(activatedLabel);

            contentGrid.Children.Add(detailsStack);

            // Pause bars
            var pauseBars = new HorizontalStackLayout
            {
                Spacing = 10.0D,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            // These bars share row 0 with both stacks and span both columns. Because they are
            // added after those stacks, they are drawn centred on top of the dimmed content.
            Grid.SetRow(pauseBars, 0);
            Grid.SetColumnSpan(pauseBars, 2);

            var leftBar = new BoxView
            {
                WidthRequest = 10.0D,
                HeightRequest = 30.0D
            };
            leftBar.SetValue(VisualElement.BackgroundColorProperty, FindResource("ColorPrimary"));
            pauseBars.Children.Add(leftBar);

            var rightBar = new BoxView
            {
                WidthRequest = 10.0D,
                HeightRequest = 30.0D
            };
            rightBar.SetValue(VisualElement.BackgroundColorProperty, FindResource("ColorPrimary"));
            pauseBars.Children.Add(rightBar);

            contentGrid.Children.Add(pauseBars);

            // Paused notice
            var pausedGrid = new Grid();
            Grid.SetRow(pausedGrid, 1);
            Grid.SetColumnSpan(pausedGrid, 2);
            // The 1-unit first row gives the separator its thickness as a horizontal line above
            // the notice.
            pausedGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0) });
            pausedGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var separator = new BoxView();
            Grid.SetRow(separator, 0);
            separator.SetValue(VisualElement.BackgroundColorProperty, FindResource("ColorSeperator"));
            pausedGrid.Children.Add(separator);

            var pausedStack = new VerticalStackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(10D),
                Spacing = 10.0D
            };
            Grid.SetRow(pausedStack, 1);

            pausedStack.Children.Add(new Label
            {
                Text = AppResources.YourTicketIsPaused,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            });

            var resumeStack = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.Center
            };

            var resumeIcon = new Image
            {
                WidthRequest = 16.0D,
                HeightRequest = 16.0D
            };
            // The literal "fas, sync-alt" is the binding source and "." binds to it unchanged. The
            // converter therefore receives that string, plus the primary colour as its parameter,
            // to produce the icon.
            resumeIcon.SetBinding(Image.SourceProperty, new Binding(".", converter: FindResource("FontAwesomeConverter") as IValueConverter, converterParameter: FindResource("ColorPrimary"), source: "fas, sync-alt"));
            resumeStack.Children.Add(resumeIcon);

            resumeStack.Children.Add(new Label
            {
                Text = AppResources.Resume,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            });

            pausedStack.Children.Add(resumeStack);
            pausedGrid.Children.Add(pausedStack);
            contentGrid.Children.Add(pausedGrid);

            // Wrapping runs inside out. The content grid goes into the border, the border into the
            // padded grid, then into the transparent grid and finally into the tappable stack.
            border.Content = contentGrid;
            paddingGrid.Children.Add(border);
            outerGrid.Children.Add(paddingGrid);
            layout.Children.Add(outerGrid);

            return layout;
        }

        /// <summary>
        /// root's resources are checked only when root is a VisualElement, and they are read before
        /// the application's, so a page key shadows an application key with the same name. A
        /// missing key gives null rather than an exception, and callers either store that null or
        /// cast it away.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (root is VisualElement page && page.Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
