/*
 * Builds a data template for one notification row saying that a user scanned off at a stop, and
 * keeps it in a private field set only in the page constructor. Each row is a white, padded
 * vertical stack with a humanized time label on top. Under it sits a horizontal row holding a
 * 48-unit icon, a subtitle made of bound spans, and a transparent spacer.
 */
namespace PelriTia.Views.Notifications;

public partial class NotificationsPage : ContentPage
{
    private readonly DataTemplate _dropOffTemplate;

    public NotificationsPage()
    {
        InitializeComponent();

        // The factory runs once for each row created, so every row gets its own views and
        // bindings.
        _dropOffTemplate = new DataTemplate(() =>
        {
            var base_layout = new StackLayout
            { BackgroundColor = Colors.White, Padding = new Thickness(15), Spacing = 0 };

            var timeAndIcon = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 15 };

            // The -10 bottom margin pulls the icon row up 10 units, under the time label.
            var timeLabel = new Label { Margin = new Thickness(0, 0, 0, -10), VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.End, HorizontalTextAlignment = TextAlignment.End, StyleClass = new List<string>(3) { "Small", "Muted", "NoWrap" } };
            // Page resources are checked before application resources. If no application exists,
            // or the value is not an IValueConverter, the converter is null and the date binds
            // unconverted.
            var humanizeConverter = Resources.TryGetValue("HumanizeConverter", out var pageConverter) ? pageConverter : Application.Current?.Resources["HumanizeConverter"];
            timeLabel.SetBinding(Label.TextProperty, new Binding { Path = "Date", Converter = humanizeConverter as IValueConverter });

            base_layout.Children.Add(timeLabel);

            var stateIcon = new Image { Source = ImageSource.FromFile("ic_dropoff_48_colour"), WidthRequest = 48, HeightRequest = 48, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start };

            timeAndIcon.Children.Add(stateIcon);


            var subtitleLayout = new StackLayout
            { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, Spacing = 2 };


            var subtitle = new Label { StyleClass = new List<string>(1) { "ListTitle" } };
            var userSpan = new Span();
            userSpan.SetBinding(Span.TextProperty, new Binding { Path = "Details.User.FirstName" });
            // The three spans read as "<first name> has scanned off at <stop name>".
            var scannedOffSpan = new Span { Text = " has scanned off at " };
            var stopSpan = new Span();
            stopSpan.SetBinding(Span.TextProperty, new Binding { Path = "Details.Stop.Name" });

            var formattedString = new FormattedString();
            formattedString.Spans.Add(userSpan);
            formattedString.Spans.Add(scannedOffSpan);
            formattedString.Spans.Add(stopSpan);

            // Text goes in as formatted text so the bound spans stay live.
            subtitle.SetValue(Label.FormattedTextProperty, formattedString);

            subtitleLayout.Children.Add(subtitle);
            timeAndIcon.Children.Add(subtitleLayout);

            // Reserves 75 units at the row's end so the subtitle stays clear of the right edge,
            // where the date sits.
            var spacer = new BoxView { BackgroundColor = Colors.Transparent, WidthRequest = 75 };
            timeAndIcon.Children.Add(spacer);
            base_layout.Children.Add(timeAndIcon);
            // The outer stack is the row's root view.
            return base_layout;
        });
    }
}
