/*
 * Builds, in code, the list-item template for booking notifications on the notifications page.
 * Each item is a white card with a right-aligned date above a row that holds a booking icon, the
 * subject and message text, and a fixed spacer. The date binds to the item itself. The row rebinds
 * its context to the item's Content, so the subject and message bindings resolve against that
 * object. The date's converter is looked up by resource key, first on the page and then on the
 * application.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using PelriTia.Models;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace PelriTia.Views.Notifications;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NotificationsPage : ContentPage
{
    private DataTemplate CreateBookingNotificationTemplate()
    {
        return new DataTemplate(() =>
        {
            // The -10 bottom margin pulls the content row up under the date, so the two slightly
            // overlap instead of stacking with a gap.
            var dateLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, -10),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                StyleClass = new List<string> { "Small", "Muted", "NoWrap" }
            };
            // If no converter is found, null is passed and the binding shows the raw Date value
            // without humanizing.
            dateLabel.SetBinding(Label.TextProperty, new Binding(nameof(NotificationItem.Date), converter: FindHumanizeConverter()));

            var icon = new Image
            {
                Source = ImageSource.FromFile("ic_booking_48_colour"),
                WidthRequest = 48,
                HeightRequest = 48,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };

            var subjectLabel = new Label
            {
                StyleClass = new List<string> { "ListTitle" }
            };
            subjectLabel.SetBinding(Label.TextProperty, new Binding(nameof(NotificationMessage.Subject)));

            var messageLabel = new Label
            {
                StyleClass = new List<string> { "ListText" }
            };
            messageLabel.SetBinding(Label.TextProperty, new Binding(nameof(NotificationMessage.Message)));

            var textStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 2
            };
            textStack.Children.Add(subjectLabel);
            textStack.Children.Add(messageLabel);

            // Keeps 75 units of empty space at the right end of the row.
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
            // This changes the binding context for every child of the row, so Subject and Message
            // are read from Content rather than from the notification item.
            contentRow.SetBinding(BindableObject.BindingContextProperty, new Binding(nameof(NotificationItem.Content)));
            contentRow.Children.Add(icon);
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

    private IValueConverter FindHumanizeConverter()
    {
        // The page is checked first, so a page-level entry overrides one in the application's
        // resources. The comparison with true turns a missing Application.Current into false.
        if (Resources.TryGetValue("HumanizeConverter", out var converter)
            || Application.Current?.Resources.TryGetValue("HumanizeConverter", out converter) == true)
        {
            // A resource under this key that is not an IValueConverter also yields null.
            return converter as IValueConverter;
        }

        return null;
    }
}
