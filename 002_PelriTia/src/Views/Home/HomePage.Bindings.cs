/*
 * Wires the home page's controls to the HomeViewModel expected as their binding context, using
 * compiled lambda-based bindings. The constructor first builds the XAML tree, then binds the
 * ticket carousel, the add-ticket buttons, the news banner, the favourite service and stop lists,
 * and a test button. Several controls share the view model's GoToCommand.
 */
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Converters;
using PelriTia.Converters;
using PelriTia.Views._Templates;

namespace PelriTia.Views.Home
{
    public partial class HomePage : ContentPage
    {
        public HomePage()
        {
            // Must run first, because the named controls bound below are created here.
            InitializeComponent();

            #region Carousel binder
            TicketView.Carousel.SetBinding(
                CarouselView.ItemsSourceProperty,
                static (HomeViewModel src) => src.ActiveTickets);

            // The converter turns the ticket list into a flag, so this column shows only while the
            // list is not empty.
            TicketView.GradientColumn.SetBinding(
                Grid.IsVisibleProperty,
                static (HomeViewModel src) => src.ActiveTickets,
                converter: new NotEmptyListToBoolConverter());
            #endregion

            #region Navigation button bind
            NavigateAddTicketButton.SetBinding(
                Button.CommandProperty,
                static (HomeViewModel src) => src.GoToCommand);

            NavigateAddTicketTextButton.SetBinding(
                Button.CommandProperty,
                static (HomeViewModel src) => src.GoToCommand);
            #endregion

            #region News bind
            // The banner is hidden whenever NewsFeed is null.
            NewsCarrousel.SetBinding(IsVisibleProperty,
                static (HomeViewModel src) => src.NewsFeed,
                converter: new IsNotNullConverter());

            NewsCarrousel.SetBinding(NewsFeed.CommandProperty,
                static (HomeViewModel src) => src.GoToUrlCommand);

            // The null-conditional passes a null link instead of failing when there is no feed
            // item.
            NewsCarrousel.SetBinding(NewsFeed.CommandParameterProperty,
                static (HomeViewModel src) => src.NewsFeed?.Link);

            NewsCarrousel.NewsTitleLabel.SetBinding(
                Label.TextProperty,
                static (HomeViewModel src) => src.NewsFeed?.Title);
            #endregion

            #region Favourite service and stop bind
            FavouriteServiceCarrousel.SetBinding(ItemsView.ItemsSourceProperty,
                static (HomeViewModel src) => src.FavouriteServiceItems);

            // Reaching the remaining-items threshold while scrolling favourite services runs the
            // same GoToCommand as the add-ticket buttons.
            FavouriteServiceCarrousel.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty,
                static (HomeViewModel src) => src.GoToCommand);

            FavouriteStopsCarrousel.SetBinding(ItemsView.ItemsSourceProperty,
                static (HomeViewModel src) => src.FavouriteStopItems);
            #endregion

            #region Test button bind
            // Shown or hidden by the HasTestButton flag.
            TestButton.SetBinding(VisualElement.IsVisibleProperty,
                static (HomeViewModel src) => src.HasTestButton);

            TestButton.SetBinding(Button.CommandProperty,
                static (HomeViewModel src) => src.TestButtonCommand);
            #endregion
        }
    }
}
