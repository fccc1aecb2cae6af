/*
 * Builds the ticket-buying page in code, binding its toolbar, filter bar, search bar and ticket
 * list to the view model.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using iOSSpecific = Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;

namespace PelriTia.Views.Tickets;

public partial class BuyTicketsPage : ContentPage
{
    /// <summary>
    /// The bus-pass section shares the root grid cell with the main grid, so it overlays the bottom
    /// of the list.
    /// </summary>
    private void InitializeComponent()
    {
        DataTemplate ticketTemplate = TicketCardTemplate();

        CurrentPage = this;
        Resources = new ResourceDictionary();
        Resources.Add("TicketTemplate", ticketTemplate);

        Title = AppResources.BuyTickets;

        EventToCommandBehavior appearingBehavior = new EventToCommandBehavior
        {
            EventName = nameof(Appearing)
        };
        appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty,
            new Binding(nameof(BuyTicketsViewModel.OnAppearingCommand)));
        appearingBehavior.SetBinding(BindingContextProperty,
            new Binding(nameof(BindingContext), source: this));
        Behaviors.Add(appearingBehavior);

        EventToCommandBehavior disappearingBehavior = new EventToCommandBehavior
        {
            EventName = nameof(Disappearing)
        };
        disappearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty,
            new Binding(nameof(BuyTicketsViewModel.OnDisappearingCommand)));
        disappearingBehavior.SetBinding(BindingContextProperty,
            new Binding(nameof(BindingContext), source: this));
        Behaviors.Add(disappearingBehavior);

        Triggers.Add(new DataTrigger(typeof(ContentPage))
        {
            Binding = new Binding("ConfigurationService.OPTION_HAS_ONLY_FREE_TICKETS"),
            Value = "True",
            Setters = { new Setter { Property = TitleProperty, Value = AppResources.ClaimTickets } }
        });

        ToolbarItem cartItem = new ToolbarItem
        {
            Text = AppResources.CartTitle,
        };
        cartItem.SetBinding(MenuItem.IconImageSourceProperty,
            new Binding(Binding.SelfPath, converter: this.Get<IValueConverter>("FontAwesomeConverter"), converterParameter: "White", source: "fas, shopping-basket"));
        cartItem.SetBinding(MenuItem.CommandProperty, new Binding("GoToCartCommand"));
        ToolbarItems.Add(cartItem);

        ToolbarItem filterItem = new ToolbarItem
        {
            Text = AppResources.Filter,
        };
        filterItem.SetBinding(MenuItem.IconImageSourceProperty,
            new Binding(Binding.SelfPath, converter: this.Get<IValueConverter>("FontAwesomeConverter"), converterParameter: "White", source: "fas, filter"));
        filterItem.SetBinding(MenuItem.CommandProperty, new Binding("FilterCommand"));
        ToolbarItems.Add(filterItem);

        TapGestureRecognizer filterTap = new TapGestureRecognizer();
        filterTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("FilterCommand"));

        Label filterLabel = new Label
        {
            TextColor = Colors.White,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            GestureRecognizers = { filterTap }
        };
        filterLabel.SetBinding(Label.TextProperty, new Binding("FilterText"));
        Grid.SetColumn(filterLabel, 0);

        TapGestureRecognizer clearFilterTap = new TapGestureRecognizer();
        clearFilterTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ClearFilterCommand"));

        Image clearFilterImage = new Image
        {
            GestureRecognizers = { clearFilterTap }
        };
        clearFilterImage.SetBinding(Image.SourceProperty,
            new Binding(Binding.SelfPath, converter: this.Get<IValueConverter>("FontAwesomeConverter"), converterParameter: "White", source: "fas, times"));
        Grid.SetColumn(clearFilterImage, 1);

        Grid filterGrid = new Grid
        {
            Padding = new Thickness(15, 5),
            BackgroundColor = this.Get<Color>("ColorHighlight"),
            Triggers =
            {
                new DataTrigger(typeof(Grid))
                {
                    Binding = new Binding("FilterText", converter: this.Get<IValueConverter>("NullToBoolConverterRevert"))
                    {
                        TargetNullValue = "true",
                        FallbackValue = "true"
                    },
                    Value = "true",
                    Setters =
                    {
                        new Setter
                        {
                            Property = Grid.IsVisibleProperty,
                            Value = false,
                        }
                    }
                }
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            },
            Children =
            {
                filterLabel,
                clearFilterImage
            }
        };
        Grid.SetRow(filterGrid, 0);

        SearchBar searchBar = new SearchBar
        {
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(15, 0),
            Placeholder = AppResources.SearchForTicketName,
            Background = this.Get<Color>("ColorBackground"),
        };
        searchBar.SetValue(iOSSpecific.SearchBar.SearchBarStyleProperty, iOSSpecific.UISearchBarStyle.Minimal);
        searchBar.SetBinding(SearchBar.SearchCommandProperty, new Binding("SearchCommand"));
        searchBar.SetBinding(SearchBar.SearchCommandParameterProperty, new Binding("SearchString"));
        searchBar.SetBinding(SearchBar.TextProperty, new Binding(nameof(BuyTicketsViewModel.SearchString), mode: BindingMode.TwoWay));
        Searchbar = searchBar;

        Grid searchGrid = new Grid
        {
            Padding = new Thickness(15, 0),
            Children =
            {
                searchBar
            }
        };
        Grid.SetRow(searchGrid, 1);

        Label noTicketsLabel = new Label
        {
            Text = AppResources.NoTicketsFound,
            StyleClass = ["NoItems"],
            Triggers =
            {
                new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("SearchString", converter: this.Get<IValueConverter>("NullToBoolConverter")),
                    Value = "True",
                    Setters =
                    {
                        new Setter
                        {
                            Property = Label.TextProperty,
                            Value = new Binding("SearchString", stringFormat: "No match found for \"{0}\"")
                        }
                    }
                }
            }
        };

        Button clearSearchButton = new Button
        {
            Text = AppResources.ClearSearch,
            CommandParameter = "",
        };
        clearSearchButton.SetBinding(Button.CommandProperty, new Binding("SearchCommand"));
        clearSearchButton.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("SearchString", converter: this.Get<IValueConverter>("NullToBoolConverter")));

        CollectionView ticketsView = new CollectionView
        {
            Margin = new Thickness(0, 15, 0, 0),
            BackgroundColor = Colors.Transparent,
            EmptyView = new Grid
            {
                Children =
                {
                    new VerticalStackLayout
                    {
                        Spacing = 20,
                        Margin = 30,
                        VerticalOptions = LayoutOptions.Center,
                        Children =
                        {
                            new Image
                            {
                                Source = ImageSource.FromFile("emptystate_ticket"),
                                WidthRequest = 72,
                                HeightRequest = 72,
                            },
                            noTicketsLabel,
                            clearSearchButton
                        }
                    }
                }
            },
            ItemTemplate = ticketTemplate,
            SelectionMode = SelectionMode.None,
        };
        ticketsView.SetBinding(ItemsView.ItemsSourceProperty, new Binding(nameof(BuyTicketsViewModel.FilteredItems)));

        RefreshView refreshView = new RefreshView
        {
            IsEnabled = true,
            RefreshColor = this.Get<Color>("ColorPrimary"),
            Content = ticketsView,
        };
        refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsRefreshing"));
        refreshView.SetBinding(RefreshView.CommandProperty, new Binding("GetTicketsCommand"));
        Grid.SetRow(refreshView, 2);

        Grid mainGrid = new Grid
        {
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition { Height = 70 },
                new RowDefinition(GridLength.Star)
            },
            Children =
            {
                filterGrid,
                searchGrid,
                refreshView
            }
        };

        SwipeGestureRecognizer swipeDown = new SwipeGestureRecognizer
        {
            Direction = SwipeDirection.Down,
        };
        swipeDown.Swiped += SwipedAway;

        Button busPassButton = new Button
        {
            Text = "BUY A BUS PASS ONLINE",
            BackgroundColor = this.Get<Color>("ColorPrimary"),
            StyleClass = ["OutlineWhite"]
        };
        busPassButton.SetBinding(Button.CommandProperty,
            new Binding("BindingContext.GoToBusPassCommand", source: this));

        VerticalStackLayout ctaSection = new VerticalStackLayout
        {
            Spacing = 15,
            Padding = new Thickness(15),
            BackgroundColor = this.Get<Color>("ColorNavBar"),
            VerticalOptions = LayoutOptions.End,
            GestureRecognizers =
            {
                swipeDown
            },
            Children =
            {
                busPassButton,
                new Label
                {
                    Text = "Go online to configure your bus pass",
                    TextColor = Colors.White,
                    HorizontalTextAlignment = TextAlignment.Center,
                }
            }
        };
        ctaSection.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("ConfigurationService.OPTION_HAS_BUSPASS"));

        Content = new Grid
        {
            Children =
            {
                mainGrid,
                ctaSection
            }
        };
    }
}
