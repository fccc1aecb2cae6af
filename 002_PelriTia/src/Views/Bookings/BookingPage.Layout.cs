/*
 * Builds the booking detail page in code. A pull-to-refresh view wraps a grid holding a background
 * map, a scrolling booking layout shown when Booking is non-null, and an empty-state panel shown
 * when Booking is null. Fields bind to paths on the page's binding context. Commands used inside
 * item templates bind through the page itself to reach it. Appearing and Disappearing are
 * forwarded to view model commands.
 */
using CommunityToolkit.Maui.Behaviors;
using PelriTia.Resources.StringResources;
using PelriTia.Views._Templates;

namespace PelriTia.Views.Bookings;

public partial class BookingPage : ContentPage
{
    #region Life cycle
    #endregion

    /// <summary>
    /// Tickets and the cancel container start hidden and appear only through data triggers on
    /// Booking.Status. The cancel button's text switches to the Cancel string when the status is
    /// Confirmed.
    /// </summary>
    private void InitializeComponent()
    {
        SetBinding(Page.TitleProperty, new Binding("Booking.Id", stringFormat: AppResources.ReferenceNumberStringFormat));

        var appearingBehavior = new EventToCommandBehavior();
        appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("OnAppearingCommand"));
        appearingBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: this));
        appearingBehavior.EventName = "Appearing";
        Behaviors.Add(appearingBehavior);

        var disappearingBehavior = new EventToCommandBehavior();
        disappearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("OnDisappearingCommand"));
        disappearingBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: this));
        disappearingBehavior.EventName = "Disappearing";
        Behaviors.Add(disappearingBehavior);

        var refreshView = new RefreshView();
        refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsRefreshing"));
        refreshView.RefreshColor = GetResource<Color>("ColorPrimary");
        refreshView.SetBinding(RefreshView.CommandProperty, new Binding("GetCommand"));

        var rootGrid = new Grid();

        rootGrid.Children.Add(new Image
        {
            Source = ImageSource.FromFile("bg_map"),
            Aspect = Aspect.AspectFill,
            VerticalOptions = LayoutOptions.EndAndExpand
        });

        var scrollView = new ScrollView();
        var bookingContainer = new VerticalStackLayout();
        bookingContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("Booking", converter: GetResource<IValueConverter>("IsNotNullObjectConverter")));
        var status = new BookingStatusTemplate();
        status.SetBinding(BindingContextProperty, new Binding("Booking"));
        bookingContainer.Children.Add(status);

        var details = new VerticalStackLayout { Margin = new Thickness(20), Spacing = 20 };

        // Header
        var header = new VerticalStackLayout { Spacing = 5 };
        header.Children.Add(new Label
        {
            Text = AppResources.YourBooking,
            StyleClass = new List<string> { "Bold", "Primary" }
        });

        var lineNameLabel = new Label();
        lineNameLabel.SetBinding(Label.TextProperty, new Binding("Booking.Service.LineName"));
        lineNameLabel.StyleClass = new List<string> { "Heading1", "Bold" };
        header.Children.Add(lineNameLabel);

        var referenceRow = new HorizontalStackLayout { Spacing = 8 };
        var referenceLabel = new Label();
        referenceLabel.SetBinding(Label.TextProperty, new Binding("Booking.Id", stringFormat: AppResources.ReferenceNumberStringFormat));
        referenceLabel.StyleClass = new List<string> { "Muted", "Small" };
        referenceRow.Children.Add(referenceLabel);

        var linkedBooking = new HorizontalStackLayout { Spacing = 8 };
        linkedBooking.SetBinding(VisualElement.IsVisibleProperty, new Binding("Booking.LinkedBookingId", converter: GetResource<IValueConverter>("IsNotNullObjectConverter")));
        var linkedBookingTap = new TapGestureRecognizer();
        linkedBookingTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.LinkedBookingCommand", source: this));
        linkedBookingTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Booking.LinkedBookingId"));
        linkedBooking.GestureRecognizers.Add(linkedBookingTap);
        linkedBooking.Children.Add(new Label
        {
            Text = "Linked Booking",
            StyleClass = new List<string> { "Primary", "Medium" }
        });
        linkedBooking.Children.Add(new Image
        {
            VerticalOptions = LayoutOptions.End,
            Source = CreateIcon("arrow_right", "ColorPrimary")
        });
        referenceRow.Children.Add(linkedBooking);
        header.Children.Add(referenceRow);
        details.Children.Add(header);

        details.Children.Add(new BoxView { BackgroundColor = GetResource<Color>("ColorSeperator"), HeightRequest = 1 });

        // Date
        var dateSection = new VerticalStackLayout { Spacing = 5 };
        var dateRow = new HorizontalStackLayout { Spacing = 8 };
        dateRow.Children.Add(new Image { Source = CreateIcon("calendar_alt", "ColorGrey") });
        var dateLabel = new Label();
        dateLabel.SetBinding(Label.TextProperty, new Binding("Booking.Pickup.Time", stringFormat: "{0:MMMM d, yyyy}"));
        dateLabel.StyleClass = new List<string> { "Heading2" };
        dateRow.Children.Add(dateLabel);
        dateSection.Children.Add(dateRow);

        var editRow = new HorizontalStackLayout { Spacing = 8, HorizontalOptions = LayoutOptions.Start };
        editRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("CanEdit"));
        editRow.Children.Add(new Image { Source = CreateIcon("pencil_alt", "ColorGrey") });
        var editButton = new Button
        {
            Text = "Change date or time",
            StyleClass = new List<string> { "Text" }
        };
        editButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.EditCommand", source: this));
        editRow.Children.Add(editButton);
        dateSection.Children.Add(editRow);
        details.Children.Add(dateSection);

        details.Children.Add(new BoxView { BackgroundColor = GetResource<Color>("ColorSeperator"), HeightRequest = 1 });

        // Pickup
        var pickupSection = new VerticalStackLayout();
        pickupSection.Children.Add(new Label
        {
            Text = AppResources.Pickup,
            StyleClass = new List<string> { "NoWrap", "Bold", "Primary" }
        });
        var pickupAddress = new VerticalStackLayout();
        var pickupNameLabel = new Label();
        pickupNameLabel.SetBinding(Label.TextProperty, new Binding("Booking.Pickup.Name"));
        pickupNameLabel.StyleClass = new List<string> { "Bold" };
        pickupNameLabel.LineBreakMode = LineBreakMode.TailTruncation;
        pickupAddress.Children.Add(pickupNameLabel);
        var pickupLocalityLabel = new Label();
        pickupLocalityLabel.SetBinding(Label.TextProperty, new Binding("Booking.Pickup.LocalityIndicatorOrBearing"));
        pickupLocalityLabel.StyleClass = new List<string> { "Muted" };
        pickupLocalityLabel.LineBreakMode = LineBreakMode.TailTruncation;
        pickupAddress.Children.Add(pickupLocalityLabel);
        pickupSection.Children.Add(pickupAddress);

        var pickupTimeSection = new VerticalStackLayout { Spacing = 4 };
        var pickupTimeGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        var pickupTimeLabel = new Label();
        Grid.SetColumn(pickupTimeLabel, 0);
        pickupTimeLabel.SetBinding(Label.TextProperty, new Binding("Booking.Pickup.Time", stringFormat: "{0:MMMM d, yyyy HH:mm}"));
        pickupTimeGrid.Children.Add(pickupTimeLabel);
        var countdownLabel = new Label();
        Grid.SetColumn(countdownLabel, 1);
        countdownLabel.SetBinding(Label.TextProperty, new Binding("Booking.Countdown.StringRemaining"));
        countdownLabel.FontSize = 12;
        countdownLabel.LineBreakMode = LineBreakMode.TailTruncation;
        countdownLabel.VerticalOptions = LayoutOptions.End;
        countdownLabel.Margin = new Thickness(0, 0, 0, 3);
        pickupTimeGrid.Children.Add(countdownLabel);
        pickupTimeSection.Children.Add(pickupTimeGrid);

        var countdownBar = new ProgressBar();
        countdownBar.SetBinding(VisualElement.IsVisibleProperty, new Binding("Booking.ShowCountdown"));
        countdownBar.SetBinding(ProgressBar.ProgressProperty, new Binding("Booking.Countdown.DoubleRemaining"));
        countdownBar.SetBinding(ProgressBar.ProgressColorProperty, new Binding("Booking.Countdown.ColorIndicator"));
        countdownBar.HeightRequest = 3;
        pickupTimeSection.Children.Add(countdownBar);
        pickupSection.Children.Add(pickupTimeSection);
        details.Children.Add(pickupSection);

        // Dropoff
        var dropoffSection = new VerticalStackLayout();
        dropoffSection.Children.Add(new Label
        {
            Text = AppResources.Dropoff,
            StyleClass = new List<string> { "NoWrap", "Bold", "Primary" }
        });
        var dropoffAddress = new VerticalStackLayout();
        var dropoffNameLabel = new Label();
        dropoffNameLabel.SetBinding(Label.TextProperty, new Binding("Booking.Dropoff.Name"));
        dropoffNameLabel.StyleClass = new List<string> { "Bold" };
        dropoffNameLabel.LineBreakMode = LineBreakMode.TailTruncation;
        dropoffAddress.Children.Add(dropoffNameLabel);
        var dropoffLocalityLabel = new Label();
        dropoffLocalityLabel.SetBinding(Label.TextProperty, new Binding("Booking.Dropoff.LocalityIndicatorOrBearing"));
        dropoffLocalityLabel.StyleClass = new List<string> { "Muted" };
        dropoffLocalityLabel.LineBreakMode = LineBreakMode.TailTruncation;
        dropoffAddress.Children.Add(dropoffLocalityLabel);
        var dropoffTimeLabel = new Label();
        dropoffTimeLabel.SetBinding(Label.TextProperty, new Binding("Booking.Dropoff.Time", stringFormat: "{0:MMMM d, yyyy HH:mm}"));
        dropoffAddress.Children.Add(dropoffTimeLabel);
        dropoffSection.Children.Add(dropoffAddress);
        details.Children.Add(dropoffSection);

        // Passengers
        var passengersSection = new VerticalStackLayout();
        passengersSection.SetBinding(VisualElement.IsVisibleProperty, new Binding("Booking.PassengerGroups", converter: GetResource<IValueConverter>("NotEmptyListToBoolConverter")));
        passengersSection.Children.Add(new Label
        {
            Text = AppResources.BookingPassengers,
            StyleClass = new List<string> { "NoWrap", "Bold", "Primary" }
        });
        var passengerGroups = new CollectionView();
        passengerGroups.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Booking.PassengerGroups"));
        passengerGroups.ItemTemplate = new DataTemplate(CreatePassengerGroupItem);
        passengersSection.Children.Add(passengerGroups);
        details.Children.Add(passengersSection);

        // Additional products
        var productsSection = new VerticalStackLayout();
        productsSection.Children.Add(new Label
        {
            Text = AppResources.BookingAdditionalProducts,
            StyleClass = new List<string> { "NoWrap", "Bold", "Primary" }
        });
        var products = new VerticalStackLayout();
        products.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Booking.AllFields"));
        BindableLayout.SetItemTemplate(products, new DataTemplate(CreateCartFieldItem));
        BindableLayout.SetEmptyViewTemplate(products, new DataTemplate(CreateEmptyCartFieldsItem));
        productsSection.Children.Add(products);
        details.Children.Add(productsSection);

        // Tickets
        var tickets = new VerticalStackLayout();
        tickets.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Booking.Tickets"));
        tickets.IsVisible = false;
        var ticketsConfirmedTrigger = new DataTrigger(typeof(VerticalStackLayout))
        {
            Binding = new Binding("Booking.Status"),
            Value = "Confirmed"
        };
        ticketsConfirmedTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
        tickets.Triggers.Add(ticketsConfirmedTrigger);
        BindableLayout.SetItemTemplate(tickets, new DataTemplate(CreateTicketItem));
        details.Children.Add(tickets);

        // Stops
        var stops = new VerticalStackLayout();
        stops.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Booking.Stops"));
        BindableLayout.SetItemTemplate(stops, new DataTemplate(CreateStopItem));
        details.Children.Add(stops);

        // Wallet
        var walletButton = new Button
        {
            Text = "Add to wallet",
            StyleClass = new List<string> { "Text" }
        };
        walletButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.CanShowWallet", source: this));
        walletButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.AddToWalletCommand", source: this));
        details.Children.Add(walletButton);

        // Cancel
        var cancelContainer = new Grid { IsVisible = false };
        var cancelConfirmedTrigger = new DataTrigger(typeof(Grid))
        {
            Binding = new Binding("Booking.Status"),
            Value = "Confirmed"
        };
        cancelConfirmedTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
        cancelContainer.Triggers.Add(cancelConfirmedTrigger);
        var cancelPendingTrigger = new DataTrigger(typeof(Grid))
        {
            Binding = new Binding("Booking.Status"),
            Value = "Pending"
        };
        cancelPendingTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
        cancelContainer.Triggers.Add(cancelPendingTrigger);

        var cancelButton = new Button
        {
            Text = AppResources.CancelPendingBooking,
            StyleClass = new List<string> { "Danger" }
        };
        cancelButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.CanCancel", source: this));
        cancelButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.CancelCommand", source: this));
        cancelButton.SetBinding(Button.CommandParameterProperty, new Binding("Booking.Id"));
        var cancelTextTrigger = new DataTrigger(typeof(Button))
        {
            Binding = new Binding("Booking.Status"),
            Value = "Confirmed"
        };
        cancelTextTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = AppResources.Cancel });
        cancelButton.Triggers.Add(cancelTextTrigger);
        cancelContainer.Children.Add(cancelButton);
        details.Children.Add(cancelContainer);

        bookingContainer.Children.Add(details);
        scrollView.Content = bookingContainer;
        rootGrid.Children.Add(scrollView);

        // Empty state
        var emptyState = new VerticalStackLayout { Margin = new Thickness(40), Spacing = 20 };
        emptyState.SetBinding(VisualElement.IsVisibleProperty, new Binding("Booking", converter: GetResource<IValueConverter>("IsNullObjectConverter")));
        emptyState.VerticalOptions = LayoutOptions.Center;
        emptyState.Children.Add(new Image
        {
            Source = ImageSource.FromFile("emptystate_ticket"),
            WidthRequest = 72,
            HeightRequest = 72
        });
        emptyState.Children.Add(new Label
        {
            Text = AppResources.LoadInfo,
            StyleClass = new List<string> { "NoItems" }
        });
        rootGrid.Children.Add(emptyState);

        refreshView.Content = rootGrid;
        Content = refreshView;
    }

    // Item templates of the passenger groups, the additional products, the tickets and the stops.

    private object CreatePassengerGroupItem()
    {
        var group = new VerticalStackLayout { Padding = new Thickness(0, 5) };
        var title = new Label { StyleClass = new List<string> { "Bold" } };
        title.SetBinding(Label.TextProperty, new Binding("DisplayText"));
        group.Children.Add(title);
        var names = new VerticalStackLayout();
        names.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Passengers"));
        BindableLayout.SetItemTemplate(names, new DataTemplate(() =>
        {
            var name = new Label { StyleClass = new List<string> { "Muted" } };
            // Joins the two name parts with a space, so the values "A" and "B" display as "A B".
            name.SetBinding(Label.TextProperty, new MultiBinding
            {
                Bindings = { new Binding("FirstName"), new Binding("LastName") },
                StringFormat = "{0} {1}"
            });
            return name;
        }));
        group.Children.Add(names);
        return group;
    }

    private object CreateCartFieldItem()
    {
        var row = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        var name = new Label();
        name.SetBinding(Label.TextProperty, new MultiBinding
        {
            Bindings = { new Binding("Name"), new Binding("Quantity") },
            StringFormat = "{0} x {1}"
        });
        row.Children.Add(name);
        var total = new Label { StyleClass = new List<string> { "Bold" } };
        Grid.SetColumn(total, 1);
        // Formats the total to two decimals, so 12.5 shows as "12.50".
        total.SetBinding(Label.TextProperty, new Binding("Total", stringFormat: "{0:0.00}"));
        row.Children.Add(total);
        return row;
    }

    private object CreateEmptyCartFieldsItem() => new Label
    {
        Text = "None",
        StyleClass = new List<string> { "Muted" }
    };

    private object CreateTicketItem()
    {
        var button = new Button
        {
            Text = AppResources.OpenTicket,
            StyleClass = new List<string> { "Success" }
        };
        // The item's binding context is the ticket, so the command is bound through the page to
        // reach its context, and the ticket itself is passed as the parameter.
        button.SetBinding(Button.CommandProperty, new Binding("BindingContext.ViewTicketCommand", source: this));
        button.SetBinding(Button.CommandParameterProperty, new Binding("."));
        return button;
    }

    private object CreateStopItem()
    {
        var row = new HorizontalStackLayout { Spacing = 8 };
        row.Children.Add(new Image { Source = CreateIcon("bus", "ColorGrey") });
        var name = new Label();
        name.SetBinding(Label.TextProperty, new Binding("Stop.Name"));
        row.Children.Add(name);
        return row;
    }

    /// <summary>
    /// The cast throws InvalidCastException if the stored value is not of type T.
    /// </summary>
    private static T GetResource<T>(string key) => (T)Application.Current.Resources[key];

    /// <summary>
    /// The glyph is itself a string resource looked up by key, drawn 18 units in size.
    /// </summary>
    private static FontImageSource CreateIcon(string glyphKey, string colorKey) => new FontImageSource
    {
        FontFamily = "FontAwesomeSolid",
        Glyph = GetResource<string>(glyphKey),
        Color = GetResource<Color>(colorKey),
        Size = 18
    };
}
