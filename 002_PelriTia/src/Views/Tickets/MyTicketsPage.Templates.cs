/*
 * Builds the item and header templates for the page's ticket list. Purchased, pending, paused and
 * expired cards come from nested template classes, each handed this page through its root field.
 * Active and unknown cards are built in code here. Those code-built cards use the page itself as
 * their binding source for commands and the only-free-tickets option, so they reach the page's
 * view model through its BindingContext rather than through the ticket item. Templates that look
 * the page up by the name "CurrentPage" can find it only after RegisterCurrentPage has run.
 */
using PelriTia.Resources.StringResources;
using PelriTia.Views._Templates;
using INameScope = Microsoft.Maui.Controls.Internals.INameScope;
using NameScope = Microsoft.Maui.Controls.Internals.NameScope;

namespace PelriTia.Views.Tickets;

/// <summary>
/// The ticket templates the page's InitializeComponent loads, one per ticket status. Each loader
/// reaches the page (its resources and its "CurrentPage" name) through root.
/// </summary>
public partial class MyTicketsPage : ContentPage
{
    private sealed partial class TicketItemTemplate { internal MyTicketsPage root; }
    private sealed partial class TicketItemTemplatePending { internal MyTicketsPage root; }
    private sealed partial class TicketItemTemplatePaused { internal MyTicketsPage root; }
    private sealed partial class TicketItemTemplateExpired { internal MyTicketsPage root; }

    /// <summary>
    /// Each call makes a new template object tied to this page, so two pages never share a root.
    /// </summary>
    private object LoadTicketTemplatePurchased() => new TicketItemTemplate { root = this }.LoadDataTemplate();
    private object LoadTicketTemplatePending() => new TicketItemTemplatePending { root = this }.LoadDataTemplate();
    private object LoadTicketTemplatePaused() => new TicketItemTemplatePaused { root = this }.LoadDataTemplate();
    private object LoadTicketTemplateExpired() => new TicketItemTemplateExpired { root = this }.LoadDataTemplate();
    /// <summary>
    /// Unlike the status loaders, this returns the header's built content rather than a data
    /// template.
    /// </summary>
    private object LoadListHeaderTemplate() => CreateTicketGroupHeaderTemplate().CreateContent();

    /// <summary>
    /// The templates find the page under the name "CurrentPage", as a XAML page registers it.
    /// </summary>
    private void RegisterCurrentPage()
    {
        // A fresh scope is set on the page, and nameof(CurrentPage) registers it under the literal
        // name "CurrentPage".
        var scope = new NameScope();
        NameScope.SetNameScope(this, scope);
        ((INameScope)scope).RegisterName(nameof(CurrentPage), this);
    }

    /// <summary>
    /// An active ticket: a green status badge over the ticket's details, then its activated trips,
    /// each opening its mTicket.
    /// </summary>
    private object LoadTicketTemplateActive()
    {
        var image = new Image { WidthRequest = 54, HeightRequest = 54, Aspect = Aspect.AspectFill, HorizontalOptions = LayoutOptions.Center };
        // The image path goes through the page's EnsureHttpConverter resource before it reaches
        // the image source.
        image.SetBinding(Image.SourceProperty, new Binding("Ticket.Image", converter: (IValueConverter)FindResource("EnsureHttpConverter")));
        var price = new Label { StyleClass = ["TicketText", "Center", "Bold", "Uppercase"] };
        price.SetBinding(Label.TextProperty, new Binding("Ticket.Fare.Price.DisplayTotal"));
        // When the fare's total is "0", the price label reads the localized "free" text instead of
        // the displayed total.
        price.Triggers.Add(new DataTrigger(typeof(Label))
        {
            Binding = new Binding("Ticket.Fare.Price.Total"),
            Value = "0",
            Setters = { new Setter { Property = Label.TextProperty, Value = AppResources.Free } }
        });
        var picture = new VerticalStackLayout { Margin = new Thickness(20, 20, 0, 20), Children = { image, price } };

        var status = new Border { StyleClass = ["TicketStatus"], Content = new Label { Text = AppResources.Active, StyleClass = ["TicketStatus"] } };
        // The badge colour comes from the page's ColorSuccess resource, so a theme change to that
        // resource recolours every active card.
        status.SetValue(BackgroundColorProperty, FindResource("ColorSuccess"));

        var purchased = BoundLabel("PurchasedDate", "TicketText", AppResources.PurchasedTitleStringFormat);
        // The date stays the same, but when the view model's configuration says only free tickets
        // exist, the claimed wording replaces the purchased one.
        purchased.Triggers.Add(new DataTrigger(typeof(Label))
        {
            Binding = new Binding("BindingContext.ConfigurationService.OPTION_HAS_ONLY_FREE_TICKETS", source: this),
            Value = "True",
            Setters = { new Setter { Property = Label.TextProperty, Value = new Binding("PurchasedDate", stringFormat: AppResources.ClaimedTitleStringFormat) } }
        });
        var trips = new Label { FontAttributes = FontAttributes.Bold, StyleClass = ["TicketTitle"] };
        // The remaining trip count is turned into text by TripsRemainingConverter, and the label
        // is hidden while HasActivationsRemaining is false.
        trips.SetBinding(Label.TextProperty, new Binding("Activations.ActivationsRemaining", converter: (IValueConverter)FindResource("TripsRemainingConverter")));
        trips.SetBinding(IsVisibleProperty, new Binding("HasActivationsRemaining"));

        var details = new VerticalStackLayout
        {
            Spacing = 5,
            Margin = 20,
            Children =
            {
                status,
                BoundLabel("Ticket.Name", "TicketTitle"),
                BoundLabel("Ticket.Fare.Name", "TicketTitle"),
                BoundLabel("TicketCode", "TicketText", AppResources.TicketIdTitleStringFormat),
                purchased,
                trips
            }
        };
        // The details sit in the star column beside the picture, which keeps its natural width in
        // the auto column.
        Grid.SetColumn(details, 1);

        var separator = new BoxView();
        separator.SetValue(BackgroundColorProperty, FindResource("ColorSeperator"));
        // The separator fills the one-unit row under the picture and details and spans both
        // columns.
        Grid.SetRow(separator, 1);
        Grid.SetColumnSpan(separator, 2);

        var activatedTrips = new ActivatedBookedTickets();
        // The tap command is bound with the page as source, so it comes from the page's view model
        // and not from the ticket item.
        activatedTrips.SetBinding(ActivatedBookedTickets.ActivatedTicketCommandProperty, new Binding("BindingContext.ActivatedTicketTapped_Command", source: this));
        Grid.SetRow(activatedTrips, 2);
        Grid.SetColumnSpan(activatedTrips, 2);

        // The grid has four rows: content, separator line, activated trips, and a fourth auto row
        // that holds nothing.
        var border = new Border
        {
            Padding = 0,
            StrokeThickness = 1,
            Content = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star) },
                RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(1), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) },
                Children = { picture, details, separator, activatedTrips }
            }
        };
        border.SetValue(Border.StrokeProperty, FindResource("ColorSeperator"));

        return new Grid
        {
            Padding = new Thickness(15, 0, 15, 15),
            Triggers =
            {
                new DataTrigger(typeof(Grid))
                {
                    // Only a ticket flagged IsRecent gets a white background behind its card.
                    Binding = new Binding("IsRecent"),
                    Value = "true",
                    Setters = { new Setter { Property = BackgroundColorProperty, Value = Colors.White } }
                }
            },
            Children = { border }
        };
    }

    /// <summary>
    /// A ticket in a status the page has no card for: its name, fare and code under an "unknown"
    /// notice; a tap goes to the view model, which says what can be done with it.
    /// </summary>
    private object LoadTicketTemplateUnknown()
    {
        var tap = new TapGestureRecognizer();
        // The command is read from the page's view model, as the item's own binding context has no
        // page commands.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.TicketTapped_Command", source: this));
        // The "." path passes the ticket item itself as the command parameter.
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

        var border = new Border
        {
            StrokeThickness = 1,
            Content = new VerticalStackLayout
            {
                Spacing = 5,
                Margin = 20,
                Children =
                {
                    new Label { Text = AppResources.UnknownTicketType, StyleClass = ["TicketText", "Muted"] },
                    BoundLabel("Ticket.Name", "TicketTitle"),
                    BoundLabel("Ticket.Fare.Name", "TicketTitle"),
                    BoundLabel("TicketCode", "TicketText", AppResources.TicketIdTitleStringFormat)
                }
            }
        };
        border.SetValue(Border.StrokeProperty, FindResource("ColorSeperator"));

        // The recognizer sits on the outer grid, so a tap on the padding around the card also
        // counts.
        return new Grid { Padding = new Thickness(15, 0, 15, 15), GestureRecognizers = { tap }, Children = { border } };
    }

    /// <summary>
    /// With no format, the label shows the bound value as is; with one, such as
    /// TicketIdTitleStringFormat, the value is placed into that format's text.
    /// </summary>
    private static Label BoundLabel(string path, string styleClass, string stringFormat = null)
    {
        var label = new Label { StyleClass = [styleClass] };
        label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
        return label;
    }
}
