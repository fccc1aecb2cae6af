/*
 * Builds, in code, a bordered booking card for a confirmation page. The top part shows the
 * direction, departure date, passenger count with an icon, the service name and a route summary.
 * Below it come the selected-ticket lists, made from existing-ticket and ticket-fare templates.
 * Nearly every value is bound against the card's own binding context. The ticket block's
 * visibility is the exception: it reads the page's context. Resources are looked up on the page
 * first, then on the application.
 */
using PelriTia.Resources.StringResources;
using PelriTia.Views._Templates;

namespace PelriTia.Views.Bookings;

public partial class ConfirmBookingLegacyPage : ContentPage
{
    /// <summary>
    /// Checks the page's own dictionary first and only then falls back to the application's
    /// resources. It yields null when there is no current application.
    /// </summary>
    private object FindResource(string key) =>
        Resources.TryGetValue(key, out var value) ? value : Application.Current?.Resources[key];

    // Item views of the two ticket lists, built by the templates in the sibling files.
    private object CreateMyTicketView() => CreateExistingTicketTemplate().CreateContent();
    /// <summary>
    /// DataTemplate calls these factories once per item, so each ticket gets its own fresh view
    /// rather than a shared one.
    /// </summary>
    private object CreatePurchasingTicketView() => CreateTicketFareTemplate().CreateContent();

    private Border CreateBookingView()
    {
        var directionLabel = new Label { StyleClass = new List<string> { "Heading1" } };
        directionLabel.SetBinding(Label.TextProperty, new Binding("Direction"));

        var departureLabel = new Label { StyleClass = new List<string> { "SubHeader" } };
        // The format gives the full weekday name, two-digit day, full month name, four-digit year
        // and 24-hour time.
        departureLabel.SetBinding(Label.TextProperty, new Binding("Pickup.Timings.DepartureTime", stringFormat: "{0:dddd dd MMMM yyyy HH:mm}"));

        var titleStack = new VerticalStackLayout { Spacing = 0 };
        Grid.SetColumn(titleStack, 0);
        titleStack.Children.Add(directionLabel);
        titleStack.Children.Add(departureLabel);

        var passengersLabel = new Label
        {
            StyleClass = new List<string> { "Bold", "Muted" },
            FontSize = 24
        };
        passengersLabel.SetBinding(Label.TextProperty, new Binding("Passengers"));

        var passengersIcon = new Image();
        // The path "." with a fixed string source means the converter always receives "fas,
        // users", whatever the binding context is. The grey colour resource is passed as the
        // converter parameter.
        passengersIcon.SetBinding(Image.SourceProperty, new Binding(
            ".",
            converter: (IValueConverter)FindResource("FontAwesomeConverter"),
            converterParameter: FindResource("ColorGrey"),
            source: "fas, users"));

        var passengersStack = new HorizontalStackLayout
        {
            Spacing = 5,
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetColumn(passengersStack, 1);
        passengersStack.Children.Add(passengersLabel);
        passengersStack.Children.Add(passengersIcon);

        // The star column takes the remaining width for the titles, while the auto column fits the
        // passenger count, keeping it at the right edge.
        var header = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        header.Children.Add(titleStack);
        header.Children.Add(passengersStack);

        var serviceLabel = new Label();
        serviceLabel.SetBinding(Label.TextProperty, new Binding("Service.Name"));

        var summary = new BookingSummary();
        summary.SetBinding(BookingSummary.DepartureTimeProperty, new Binding("Pickup.Timings.DepartureTime"));
        summary.SetBinding(BookingSummary.ArrivalTimeProperty, new Binding("DropOff.Timings.ArrivalTime"));
        summary.SetBinding(BookingSummary.OriginNameProperty, new Binding("Pickup.Name"));
        summary.SetBinding(BookingSummary.OriginLocalityProperty, new Binding("Pickup.Locality"));
        summary.SetBinding(BookingSummary.DestinationNameProperty, new Binding("DropOff.Name"));
        summary.SetBinding(BookingSummary.DestinationLocalityProperty, new Binding("DropOff.Locality"));

        var details = new VerticalStackLayout
        {
            Spacing = 10,
            Margin = new Thickness(15)
        };
        details.Children.Add(header);
        details.Children.Add(serviceLabel);
        details.Children.Add(summary);

        var selectedTicketsLabel = new Label
        {
            Text = AppResources.SelectedTickets,
            StyleClass = new List<string> { "Heading1" },
            Padding = new Thickness(15, 0)
        };

        var myTickets = new VerticalStackLayout { Spacing = 0 };
        myTickets.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("MyTickets"));
        BindableLayout.SetItemTemplate(myTickets, new DataTemplate(CreateMyTicketView));

        var purchasingTickets = new VerticalStackLayout { Spacing = 0 };
        purchasingTickets.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("PurchasingTickets"));
        BindableLayout.SetItemTemplate(purchasingTickets, new DataTemplate(CreatePurchasingTicketView));

        var tickets = new VerticalStackLayout { Spacing = 0 };
        // Using the page as the source makes visibility follow the page's view model rather than
        // the card's context.
        tickets.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.HasTickets", source: this));
        tickets.Children.Add(selectedTicketsLabel);
        tickets.Children.Add(myTickets);
        tickets.Children.Add(purchasingTickets);

        var content = new VerticalStackLayout();
        content.Children.Add(details);
        content.Children.Add(tickets);

        // Zero padding lets the inner 15-unit margins set the spacing. The ticket heading's
        // horizontal padding of 15 lines it up with the details above.
        var border = new Border { Padding = new Thickness(0) };
        border.SetValue(Border.StrokeProperty, FindResource("ColorSeperator"));
        border.Content = content;
        return border;
    }
}
