/*
 * Builds the ticket card DataTemplate in code. The card is a two-column, three-row grid: picture
 * and price, then name, text and terms, then a separator, then the select button or a sold-out
 * banner in the same cell. Get looks resources up on the page, then on the application. Glyph
 * makes an icon binding from a fixed glyph name and colour. Bindings to page-wide values use
 * source: this and a "BindingContext." path, because each card's own context is a TicketViewModel.
 */
using PelriTia.Models;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.Tickets;

public partial class BuyTicketsPage : ContentPage
{
    private BuyTicketsPage CurrentPage;
    private SearchBar Searchbar;

    /// <summary>
    /// The page's resource under key, else the application's; default when neither has it.
    /// </summary>
    private T Get<T>(string key)
    {
        // A key found in neither gives default, e.g. a null converter or colour. A value of
        // another type makes the cast throw.
        return Resources.TryGetValue(key, out var value) || Application.Current.Resources.TryGetValue(key, out value) ? (T)value : default;
    }

    private Binding Glyph(string glyph, object colour)
    {
        // The binding's source is the glyph string itself with the self path, so its value never
        // changes; the converter turns it into an image source, with the colour as its parameter.
        return new Binding(Binding.SelfPath, converter: Get<IValueConverter>("FontAwesomeConverter"), converterParameter: colour, source: glyph);
    }

    /// <summary>
    /// One ticket card. Page-level values (split fares, the free-only option, the commands) bind
    /// through the page, because each card's BindingContext is the ticket.
    /// </summary>
    private DataTemplate TicketCardTemplate() => new(() =>
    {
        var image = new Image { WidthRequest = 54, HeightRequest = 54, Aspect = Aspect.AspectFill, HorizontalOptions = LayoutOptions.Center };
        image.SetBinding(Image.SourceProperty, new Binding(nameof(TicketViewModel.Image)));

        var price = new Label
        {
            FontSize = 18,
            StyleClass = ["TicketText", "Center", "Bold"],
            Triggers =
            {
                new DataTrigger(typeof(Label))
                {
                    // When the price is "0" the text reads Free instead of the number.
                    Binding = new Binding(nameof(TicketViewModel.Price)),
                    Value = "0",
                    Setters = { new Setter { Property = Label.TextProperty, Value = AppResources.Free } }
                }
            }
        };
        price.SetBinding(Label.TextProperty, new Binding(nameof(TicketViewModel.Price)));
        // The price shows only with split fares, a page-level flag read through the page's
        // BindingContext.
        price.SetBinding(IsVisibleProperty, new Binding("BindingContext.HasSplitFares", source: this));

        var picture = new VerticalStackLayout { Margin = new Thickness(20, 20, 0, 20), Spacing = 10, Children = { image, price } };

        var name = new Label { StyleClass = ["TicketTitle"] };
        name.SetBinding(Label.TextProperty, new Binding(nameof(TicketViewModel.Name)));
        var content = new Label { StyleClass = ["TicketText"] };
        content.SetBinding(Label.TextProperty, new Binding(nameof(TicketViewModel.Content)));

        var terms = new Button { Text = AppResources.TermsAndConditions, HorizontalOptions = LayoutOptions.Start, FontSize = 15, StyleClass = ["Text"] };
        terms.SetBinding(Button.ImageSourceProperty, Glyph("fas, info-circle", Get<Color>("ColorPrimary")));
        // Hidden when the ticket has no terms; tapping sends the terms text to the page's
        // ShowTermsCommand.
        terms.SetBinding(IsVisibleProperty, new Binding(nameof(TicketViewModel.Terms), converter: Get<IValueConverter>("NullToBoolConverter")));
        terms.SetBinding(Button.CommandProperty, new Binding("BindingContext.ShowTermsCommand", source: this));
        terms.SetBinding(Button.CommandParameterProperty, new Binding(nameof(TicketViewModel.Terms)));

        var details = new VerticalStackLayout { Spacing = 7, Margin = 20, Children = { name, content, terms } };
        // Details take the star-width second column; the picture sits in the auto-width first one.
        Grid.SetColumn(details, 1);

        var separator = new BoxView { BackgroundColor = Get<Color>("ColorSeperator") };
        // The separator fills the one-unit row 1 across both columns.
        Grid.SetRow(separator, 1);
        Grid.SetColumnSpan(separator, 2);

        // "View fares" by default; with split fares each card is a fare, bought or claimed at once.
        var select = new Button
        {
            Text = AppResources.ViewFares,
            Padding = 15,
            FontFamily = Get<string>("FontDefaultBold"),
            TextColor = Get<Color>("ColorPrimary"),
            StyleClass = ["Text"],
            Triggers =
            {
                new DataTrigger(typeof(Button))
                {
                    // With split fares the basket icon replaces the ticket icon set by the binding
                    // below.
                    Binding = new Binding("BindingContext.HasSplitFares", source: this),
                    Value = "True",
                    Setters = { new Setter { Property = Button.ImageSourceProperty, Value = Glyph("fas, shopping-basket", Get<Color>("ColorPrimary")) } }
                },
                SplitFaresText("True", AppResources.ClaimTickets),
                SplitFaresText("False", AppResources.BuyTicket)
            }
        };
        // With a fallback of true the button shows when SoldOut can't be read. The banner's
        // fallback is false, so it stays hidden in that case.
        select.SetBinding(IsVisibleProperty, new Binding(nameof(TicketViewModel.SoldOut), converter: Get<IValueConverter>("BoolInverseConverter")) { FallbackValue = true });
        select.SetBinding(Button.ImageSourceProperty, Glyph("fas, ticket-alt", Get<Color>("ColorPrimary")));
        // The whole ticket is passed to the page's ItemSelectedCommand.
        select.SetBinding(Button.CommandProperty, new Binding("BindingContext.ItemSelectedCommand", source: this));
        select.SetBinding(Button.CommandParameterProperty, new Binding("."));
        Grid.SetRow(select, 2);
        Grid.SetColumnSpan(select, 2);

        var banIcon = new Image { WidthRequest = 24, HeightRequest = 24 };
        banIcon.SetBinding(Image.SourceProperty, Glyph("fas, ban", Get<Color>("ColorDanger")));
        var soldOut = new HorizontalStackLayout
        {
            HorizontalOptions = LayoutOptions.Center,
            Margin = 15,
            Spacing = 10,
            Children =
            {
                banIcon,
                new Label { Text = AppResources.SoldOut, CharacterSpacing = 1, TextColor = Get<Color>("ColorDanger"), FontFamily = Get<string>("FontDefaultBold") }
            }
        };
        // Shares row 2 with the select button; SoldOut decides which of the two shows.
        soldOut.SetBinding(IsVisibleProperty, new Binding(nameof(TicketViewModel.SoldOut)) { FallbackValue = false });
        Grid.SetRow(soldOut, 2);
        Grid.SetColumnSpan(soldOut, 2);

        // Row 0 is sized to its content, row 1 is the one-unit separator and row 2 is 50 high for
        // the button or banner.
        var card = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star) },
            RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(1), new RowDefinition(50) },
            Children = { picture, details, separator, select, soldOut }
        };

        // The outer grid pads each card 15 on the sides and below; the border draws its outline.
        return new Grid
        {
            Padding = new Thickness(15, 0, 15, 15),
            Children = { new Border { Stroke = Get<Color>("ColorSeperator"), StrokeThickness = 1, Content = card } }
        };
    });

    /// <summary>
    /// With split fares, the card's button reads "claim" when the app has only free tickets and
    /// "buy" otherwise.
    /// </summary>
    private MultiTrigger SplitFaresText(string onlyFree, string text)
    {
        // Both conditions must hold. Without split fares neither text trigger applies and the
        // button keeps "View fares". With split fares and the option "False", it reads BuyTicket.
        return new MultiTrigger(typeof(Button))
        {
            Conditions =
            {
                new BindingCondition { Binding = new Binding("BindingContext.HasSplitFares", source: this), Value = "True" },
                new BindingCondition { Binding = new Binding("BindingContext.ConfigurationService.OPTION_HAS_ONLY_FREE_TICKETS", source: this), Value = onlyFree }
            },
            Setters = { new Setter { Property = Button.TextProperty, Value = text } }
        };
    }
}
