/*
 * Builds, in code, the list item template for a service-update notification: a right-aligned
 * humanized date, a header with icon, title and two-line description, and a horizontally scrolling
 * row of affected services. Only the header rebinds to the item's Details.ServiceUpdate; the date
 * and affected-services row bind to the item itself. The converter and the affected-services item
 * template are looked up by key, first in the page's resources, then in the application's.
 */
namespace PelriTia.Views.Notifications;

public partial class NotificationsPage : ContentPage
{
    private DataTemplate CreateServiceUpdateTemplate()
    {
        // The factory runs once per created item, so each item gets its own view tree and
        // resources are looked up at that time.
        return new DataTemplate(() =>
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
            dateLabel.SetBinding(Label.TextProperty,
                new Binding("Date", converter: FindStaticResource("HumanizeConverter") as IValueConverter));
            container.Children.Add(dateLabel);

            var headerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 15
            };
            // Title and description resolve against this nested object, not the item.
            headerLayout.SetBinding(BindableObject.BindingContextProperty, "Details.ServiceUpdate");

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
                StyleClass = new List<string> { "ListTitle" }
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");
            textLayout.Children.Add(titleLabel);

            var descriptionLabel = new Label
            {
                StyleClass = new List<string> { "ListText" },
                MaxLines = 2,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            textLayout.Children.Add(descriptionLabel);

            headerLayout.Children.Add(textLayout);

            // The transparent spacer keeps the text clear of the header's right 75 units.
            headerLayout.Children.Add(new BoxView
            {
                BackgroundColor = Colors.Transparent,
                WidthRequest = 75
            });

            container.Children.Add(headerLayout);

            var affectedServicesLayout = new HorizontalStackLayout();
            // This row sits outside headerLayout, so "AffectedServices" is read from the item.
            affectedServicesLayout.SetBinding(BindableLayout.ItemsSourceProperty, "AffectedServices");
            affectedServicesLayout.SetValue(BindableLayout.ItemTemplateProperty, FindStaticResource("AffectedServicesTemplate"));

            var affectedServicesScroll = new ScrollView
            {
                Content = affectedServicesLayout
            };
            container.Children.Add(affectedServicesScroll);

            return container;
        });
    }

    private object FindStaticResource(string key)
    {
        // Page resources win when both the page and the application define the key.
        if (Resources.TryGetValue(key, out var value))
            return value;

        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;

        return null;
    }
}
