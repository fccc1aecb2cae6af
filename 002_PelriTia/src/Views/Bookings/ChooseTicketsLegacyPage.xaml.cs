/*
 * Builds the ticket selection page in code: two collapsible ticket lists bound to the binding
 * context, and a proceed button that gets its command, text and color from a trigger once every
 * passenger has a ticket.
 */
#region

using CommunityToolkit.Maui.Behaviors;
using PelriTia.Controls;
using PelriTia.Resources.StringResources;
using PelriTia.Views._Templates;

#endregion

namespace PelriTia.Views.Bookings;

/// <summary>
///     This page provides a user interface for selecting and managing traditional travel tickets.
/// </summary>
public partial class ChooseTicketsLegacyPage : ContentPage
{
    /// <summary>
    /// Set at the start of InitializeComponent, before the bindings that use the page as their
    /// source.
    /// </summary>
    private ChooseTicketsLegacyPage CurrentPage;

    /// <summary>
    /// The proceed button has no command until its trigger matches "True".
    /// </summary>
    private void InitializeComponent()
    {
        object Resource(string key) => Application.Current!.Resources[key];

        Binding Icon(string glyph, string colorKey) =>
            new Binding(".",
                converter: (IValueConverter)Resource("FontAwesomeConverter"),
                converterParameter: Resource(colorKey),
                source: glyph);

        CurrentPage = this;
        Title = AppResources.AllocateTickets;

        var appearingBehavior = new EventToCommandBehavior();
        appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("OnAppearingCommand"));
        appearingBehavior.SetBinding(BindingContextProperty, new Binding("BindingContext", source: CurrentPage));
        appearingBehavior.EventName = "Appearing";
        Behaviors.Add(appearingBehavior);

        var rootGrid = new Grid();

        var backgroundImage = new Image
        {
            Source = ImageSource.FromFile("bg_map"),
            Aspect = Aspect.AspectFill,
            VerticalOptions = LayoutOptions.EndAndExpand
        };
        rootGrid.Children.Add(backgroundImage);

        var mainGrid = new Grid();
        mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
        mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        var contentGrid = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star))
        };
        Grid.SetRow(contentGrid, 0);

        // Return journey indicator
        var returnJourneyLayout = new HorizontalStackLayout { Spacing = 10 };
        Grid.SetRow(returnJourneyLayout, 0);
        returnJourneyLayout.SetBinding(IsVisibleProperty, new Binding("IsReturn"));
        returnJourneyLayout.Margin = new Thickness(15);

        var returnJourneyIcon = new Image();
        returnJourneyIcon.SetBinding(Image.SourceProperty, Icon("fas, exchange-alt", "ColorPrimary"));
        returnJourneyIcon.WidthRequest = 24;
        returnJourneyIcon.HeightRequest = 24;
        returnJourneyLayout.Children.Add(returnJourneyIcon);

        var returnJourneyLabel = new Label
        {
            Text = AppResources.ReturnJourney,
            StyleClass = new List<string> { "FormLabel" },
            Margin = new Thickness(0),
            VerticalTextAlignment = TextAlignment.Center
        };
        returnJourneyLayout.Children.Add(returnJourneyLabel);
        contentGrid.Children.Add(returnJourneyLayout);

        var scrollView = new ScrollView();
        Grid.SetRow(scrollView, 1);

        var ticketsLayout = new VerticalStackLayout
        {
            Padding = new Thickness(0),
            Spacing = 0
        };

        // My tickets header
        var myTicketsHeader = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)),
            RowDefinitions = new RowDefinitionCollection(new RowDefinition(new GridLength(50))),
            ColumnSpacing = 10,
            BackgroundColor = (Color)Resource("ColorSeperator"),
            Padding = new Thickness(15, 0)
        };

        var myTicketsTitleLayout = new HorizontalStackLayout { Spacing = 10 };

        var myTicketsIcon = new Image();
        myTicketsIcon.SetBinding(Image.SourceProperty, Icon("fas, ticket-alt", "ColorGrey"));
        myTicketsTitleLayout.Children.Add(myTicketsIcon);

        var myTicketsTitle = new Label
        {
            Text = AppResources.MyTicketsTitle,
            HorizontalOptions = LayoutOptions.StartAndExpand,
            StyleClass = new List<string> { "Bold", "Muted" },
            VerticalOptions = LayoutOptions.Center
        };
        myTicketsTitleLayout.Children.Add(myTicketsTitle);
        myTicketsHeader.Children.Add(myTicketsTitleLayout);

        var myTicketsToggle = new ImageButton();
        Grid.SetColumn(myTicketsToggle, 1);
        myTicketsToggle.SetBinding(ImageButton.SourceProperty, Icon("fas, sort-down", "ColorPrimary"));
        myTicketsToggle.SetBinding(ImageButton.CommandProperty, new Binding("ToggleMyTicketsCommand"));
        myTicketsHeader.Children.Add(myTicketsToggle);
        ticketsLayout.Children.Add(myTicketsHeader);

        // My tickets list
        var myTicketsList = new VerticalStackLayout();
        myTicketsList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Tickets.MyTickets"));
        myTicketsList.Spacing = 15;
        myTicketsList.SetBinding(IsVisibleProperty, new Binding("ShowMyTickets"));

        var noMyTicketsLabel = new Label
        {
            Text = AppResources.NoPurchasedTickets,
            Padding = new Thickness(10),
            StyleClass = new List<string> { "NoItems" }
        };
        var onlyFreeTicketsTrigger = new DataTrigger(typeof(Label))
        {
            Binding = new Binding("ConfigurationService.OPTION_HAS_ONLY_FREE_TICKETS"),
            Value = "True"
        };
        onlyFreeTicketsTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = AppResources.NoClaimedTickets });
        noMyTicketsLabel.Triggers.Add(onlyFreeTicketsTrigger);
        BindableLayout.SetEmptyView(myTicketsList, noMyTicketsLabel);

        BindableLayout.SetItemTemplate(myTicketsList, new DataTemplate(LoadMyTicketTemplate));
        ticketsLayout.Children.Add(myTicketsList);

        // Buy ticket header
        var buyTicketHeader = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)),
            RowDefinitions = new RowDefinitionCollection(new RowDefinition(new GridLength(50))),
            ColumnSpacing = 10,
            BackgroundColor = (Color)Resource("ColorSeperator"),
            Padding = new Thickness(15, 0)
        };

        var buyTicketTitleLayout = new HorizontalStackLayout { Spacing = 10 };

        var buyTicketIcon = new Image();
        buyTicketIcon.SetBinding(Image.SourceProperty, Icon("fas, cart-plus", "ColorGrey"));
        buyTicketIcon.WidthRequest = 24;
        buyTicketIcon.HeightRequest = 24;
        buyTicketTitleLayout.Children.Add(buyTicketIcon);

        var buyTicketTitle = new Label
        {
            Text = AppResources.BuyTicket,
            HorizontalOptions = LayoutOptions.StartAndExpand,
            StyleClass = new List<string> { "Bold", "Muted" },
            VerticalOptions = LayoutOptions.Center
        };
        buyTicketTitleLayout.Children.Add(buyTicketTitle);
        buyTicketHeader.Children.Add(buyTicketTitleLayout);

        var ticketsToggle = new ImageButton();
        Grid.SetColumn(ticketsToggle, 1);
        ticketsToggle.SetBinding(ImageButton.CommandProperty, new Binding("ToggleTicketsCommand"));
        ticketsToggle.VerticalOptions = LayoutOptions.Center;
        ticketsToggle.SetBinding(ImageButton.SourceProperty, Icon("fas, sort-down", "ColorPrimary"));
        buyTicketHeader.Children.Add(ticketsToggle);
        ticketsLayout.Children.Add(buyTicketHeader);

        // Available tickets list
        var ticketsList = new VerticalStackLayout();
        ticketsList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Tickets.Tickets"));
        ticketsList.Spacing = 0;
        ticketsList.SetBinding(IsVisibleProperty, new Binding("ShowTickets"));

        var noTicketsLabel = new Label
        {
            Text = AppResources.NoTicketsFound,
            Padding = new Thickness(10),
            StyleClass = new List<string> { "NoItems" }
        };
        BindableLayout.SetEmptyView(ticketsList, noTicketsLabel);

        BindableLayout.SetItemTemplate(ticketsList, new DataTemplate(LoadTicketTemplate));
        ticketsLayout.Children.Add(ticketsList);

        scrollView.Content = ticketsLayout;
        contentGrid.Children.Add(scrollView);
        mainGrid.Children.Add(contentGrid);

        // Proceed button
        var buttonGrid = new Grid();
        Grid.SetRow(buttonGrid, 1);

        var proceedButton = new Button
        {
            Text = AppResources.PleaseSelectATicket,
            Margin = new Thickness(15),
            StyleClass = new List<string> { "Danger" }
        };
        var allPassengersHaveTicketTrigger = new DataTrigger(typeof(Button))
        {
            Binding = new Binding("BindingContext.CurrentItem.PassengerCounts.AllPassengersHaveTicket", source: CurrentPage),
            Value = "True"
        };
        allPassengersHaveTicketTrigger.Setters.Add(new Setter { Property = Button.CommandProperty, Value = new Binding("ProceedCommand") });
        allPassengersHaveTicketTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = AppResources.Next });
        allPassengersHaveTicketTrigger.Setters.Add(new Setter { Property = BackgroundColorProperty, Value = Resource("ColorSuccess") });
        proceedButton.Triggers.Add(allPassengersHaveTicketTrigger);
        buttonGrid.Children.Add(proceedButton);
        mainGrid.Children.Add(buttonGrid);

        rootGrid.Children.Add(mainGrid);
        Content = rootGrid;
    }

    // Item views of the two ticket lists, built by the templates in the sibling files.
    private object LoadMyTicketTemplate() => CreateMyTicketTemplate().CreateContent();
    private object LoadTicketTemplate() => new TicketRowTemplate { root = this, parentValues = [] }.LoadDataTemplate();
}
