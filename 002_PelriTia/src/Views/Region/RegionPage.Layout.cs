/*
 * Builds the region-selection page in code. A searchable grouped list ("Default") and a sortable
 * tile grid ("Featured") are each stored as page resources. A content host then shows one of them
 * through data triggers on ConfigurationService.STYLE_REGION_FEATURED_VIEW. Bindings resolve
 * against the page's BindingContext. Both views must be added to Resources before the triggers
 * call FindResource for them.
 */
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui.Layouts;
using iOSSpecific = Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;

namespace PelriTia.Views.Region;

/// <summary>
/// A page displaying a list of supported transport regions for the Passenger application.
/// </summary>
public partial class RegionPage : ContentPage
{
    private ContentPage CurrentPage;

    private void InitializeComponent()
    {
        CurrentPage = this;

        var regionItemTemplate = new DataTemplate(CreateRegionItemTemplate);
        var defaultResources = new ResourceDictionary { { "Template", regionItemTemplate } };

        Shell.SetPresentationMode(this, PresentationMode.ModalAnimated);

        var appearingBehavior = new EventToCommandBehavior();
        appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("OnAppearingCommand"));
        appearingBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: this));
        appearingBehavior.EventName = "Appearing";
        Behaviors.Add(appearingBehavior);

        Resources.Add("DummyCard", new DataTemplate(CreateDummyCardTemplate));

        // Default view: searchable, grouped list of regions
        var defaultGrid = new Grid { Resources = defaultResources };
        defaultGrid.Children.Add(new Image
        {
            Source = ImageSource.FromFile("bg_map"),
            Aspect = Aspect.AspectFill,
            VerticalOptions = LayoutOptions.End
        });

        var defaultContentGrid = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star))
        };

        var topStack = new VerticalStackLayout();
        Grid.SetRow(topStack, 0);

        var headerStack = new VerticalStackLayout
        {
            Margin = new Thickness(20),
            VerticalOptions = LayoutOptions.Start,
            Spacing = 10
        };
        headerStack.Children.Add(new Image
        {
            Source = ImageSource.FromFile("settings_icon"),
            HorizontalOptions = LayoutOptions.Center,
            WidthRequest = 75
        });
        headerStack.Children.Add(new Label
        {
            Text = "Where are you?",
            StyleClass = new List<string> { "Heading1" },
            HorizontalTextAlignment = TextAlignment.Center
        });
        headerStack.Children.Add(new Label
        {
            Text = "Please select your location",
            StyleClass = new List<string> { "Paragraph" },
            HorizontalTextAlignment = TextAlignment.Center
        });
        topStack.Children.Add(headerStack);

        var searchBar = new SearchBar();
        searchBar.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasRegionAndOnlyOneToChoose", converter: (IValueConverter)FindResource("BoolInverseConverter")));
        searchBar.SetValue(iOSSpecific.SearchBar.SearchBarStyleProperty, iOSSpecific.UISearchBarStyle.Minimal);
        searchBar.SetValue(VisualElement.BackgroundColorProperty, FindResource("ColorBackground"));
        searchBar.SetBinding(SearchBar.TextProperty, new Binding("SearchString", BindingMode.TwoWay));
        searchBar.Placeholder = "Search...";
        searchBar.Margin = new Thickness(15, 0);
        topStack.Children.Add(searchBar);

        var regionBorder = new Border { Margin = new Thickness(15) };
        regionBorder.SetValue(Border.StrokeProperty, FindResource("ColorPrimary"));
        regionBorder.StrokeThickness = 2;
        regionBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding("Region", converter: (IValueConverter)FindResource("IsNotNullObjectConverter")));

        var clearRegionTap = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
        clearRegionTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ClearRegionCommand"));
        regionBorder.GestureRecognizers.Add(clearRegionTap);

        var regionPaddingGrid = new Grid { Padding = new Thickness(20), RowSpacing = 5 };
        var regionGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(30))),
            ColumnSpacing = 10
        };

        var regionImage = new Image();
        Grid.SetColumn(regionImage, 0);
        regionImage.SetBinding(Image.SourceProperty, new Binding("Region.Image"));
        regionImage.WidthRequest = 50;
        regionImage.HeightRequest = 50;
        regionImage.Aspect = Aspect.AspectFit;
        regionImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("ConfigurationService.STYLE_FLYOUT_REGION_IMAGE") { FallbackValue = "False" });
        regionGrid.Children.Add(regionImage);

        var regionTextStack = new VerticalStackLayout { VerticalOptions = LayoutOptions.Center };
        Grid.SetColumn(regionTextStack, 1);
        regionTextStack.Children.Add(new Label
        {
            Text = "Your travel region",
            StyleClass = new List<string> { "Regular", "Small" }
        });
        var regionNameLabel = new Label();
        regionNameLabel.SetBinding(Label.TextProperty, new Binding("Region.DisplayName"));
        regionNameLabel.FontSize = 18;
        regionNameLabel.StyleClass = new List<string> { "Bold", "Primary" };
        regionTextStack.Children.Add(regionNameLabel);
        regionGrid.Children.Add(regionTextStack);

        var checkImage = new Image();
        Grid.SetColumn(checkImage, 2);
        checkImage.SetBinding(Image.SourceProperty, new Binding(".",
            converter: (IValueConverter)FindResource("FontAwesomeConverter"),
            converterParameter: FindResource("ColorPrimary"),
            source: "fas, check"));
        regionGrid.Children.Add(checkImage);

        regionPaddingGrid.Children.Add(regionGrid);
        regionBorder.Content = regionPaddingGrid;
        topStack.Children.Add(regionBorder);
        defaultContentGrid.Children.Add(topStack);

        var regionList = new CollectionView { IsGrouped = true };
        Grid.SetRow(regionList, 1);
        regionList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("GroupedItems"));
        regionList.ItemTemplate = regionItemTemplate;
        regionList.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasRegionAndOnlyOneToChoose", converter: (IValueConverter)FindResource("BoolInverseConverter")));

        var emptyGrid = new Grid
        {
            VerticalOptions = LayoutOptions.Start,
            Margin = new Thickness(20)
        };
        var emptyStack = new VerticalStackLayout
        {
            Spacing = 20,
            Margin = new Thickness(0),
            VerticalOptions = LayoutOptions.Center
        };
        emptyStack.Children.Add(new Image
        {
            Source = ImageSource.FromFile("emptystate"),
            WidthRequest = 72,
            HeightRequest = 72
        });

        var noRegionsLabel = new Label
        {
            Text = "No regions found",
            StyleClass = new List<string> { "NoItems" }
        };
        var searchTrigger = new DataTrigger(typeof(Label))
        {
            Binding = new Binding("SearchString", converter: (IValueConverter)FindResource("NullToBoolConverter")),
            Value = "True"
        };
        searchTrigger.Setters.Add(new Setter
        {
            Property = Label.TextProperty,
            Value = new Binding("SearchString", stringFormat: "No match found for \"{0}\"")
        });
        noRegionsLabel.Triggers.Add(searchTrigger);
        emptyStack.Children.Add(noRegionsLabel);
        emptyGrid.Children.Add(emptyStack);
        regionList.EmptyView = emptyGrid;

        defaultContentGrid.Children.Add(regionList);
        defaultGrid.Children.Add(defaultContentGrid);
        Resources.Add("Default", new ContentView { Content = defaultGrid });

        // Featured view: tiles of regions with sorting
        var featuredGrid = new Grid();
        featuredGrid.SetValue(VisualElement.BackgroundColorProperty, FindResource("ColorText"));
        featuredGrid.Padding = new Thickness(16);
        featuredGrid.RowDefinitions = new RowDefinitionCollection(new RowDefinition(new GridLength(40)), new RowDefinition(GridLength.Star));
        featuredGrid.RowSpacing = 16;

        var toolbarGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(new GridLength(60)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(60)))
        };
        Grid.SetRow(toolbarGrid, 0);

        var toggleLayoutButton = new ImageButton { Padding = new Thickness(3) };
        Grid.SetColumn(toggleLayoutButton, 0);
        toggleLayoutButton.Source = new FontImageSource
        {
            FontFamily = "FontAwesomeSolid",
            Glyph = (string)FindResource("expand_arrows_alt"),
            Color = Colors.White,
            Size = 20
        };
        toggleLayoutButton.Clicked += ToggleGridLayout_Clicked;
        toolbarGrid.Children.Add(toggleLayoutButton);

        var sortBorder = new Border
        {
            Padding = new Thickness(12, 10),
            VerticalOptions = LayoutOptions.Center,
            BackgroundColor = Colors.White
        };
        Grid.SetColumn(sortBorder, 1);
        var sortTap = new TapGestureRecognizer();
        sortTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OrderByClosestCommand"));
        sortBorder.GestureRecognizers.Add(sortTap);

        var sortGrid = new Grid { ColumnSpacing = 10 };
        var locationImage = new Image();
        locationImage.SetBinding(Image.SourceProperty, new Binding(".",
            converter: (IValueConverter)FindResource("FontAwesomeConverter"),
            converterParameter: FindResource("ColorTextExtraMuted"),
            source: "fas, location-arrow"));
        locationImage.WidthRequest = 16;
        locationImage.HeightRequest = 16;
        locationImage.HorizontalOptions = LayoutOptions.Start;
        sortGrid.Children.Add(locationImage);

        sortGrid.Children.Add(new Label
        {
            HorizontalOptions = LayoutOptions.Fill,
            Text = "Sort by closest first",
            StyleClass = new List<string> { "Center" }
        });

        var sortImage = new Image();
        sortImage.SetBinding(Image.SourceProperty, new Binding(".",
            converter: (IValueConverter)FindResource("FontAwesomeConverter"),
            converterParameter: FindResource("ColorText"),
            source: "fas, sort-amount-down-alt"));
        sortImage.WidthRequest = 16;
        sortImage.HeightRequest = 16;
        sortImage.HorizontalOptions = LayoutOptions.End;
        sortGrid.Children.Add(sortImage);

        sortBorder.Content = sortGrid;
        toolbarGrid.Children.Add(sortBorder);
        featuredGrid.Children.Add(toolbarGrid);

        var featuredScroll = new ScrollView { Margin = new Thickness(-8, 0) };
        Grid.SetRow(featuredScroll, 1);

        var featuredLayout = new FlexLayout
        {
            Direction = FlexDirection.Column,
            Wrap = FlexWrap.Wrap
        };
        featuredLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("OrderedItems"));
        BindableLayout.SetItemTemplate(featuredLayout, new DataTemplate(CreateFeaturedItemTemplate));

        var placeholderLayout = new FlexLayout
        {
            Direction = FlexDirection.Column,
            Wrap = FlexWrap.Wrap
        };
        BindableLayout.SetItemsSource(placeholderLayout, new double[] { 0.8, 0.7, 0.6, 0.8, 0.7, 0.7, 0.8, 0.7 });
        BindableLayout.SetItemTemplate(placeholderLayout, new DataTemplate(CreatePlaceholderTemplate));
        BindableLayout.SetEmptyView(featuredLayout, new ScrollView { Content = placeholderLayout });

        featuredScroll.Content = featuredLayout;
        featuredGrid.Children.Add(featuredScroll);
        Resources.Add("Featured", new ContentView { Content = featuredGrid });

        // Page content: switches between the default and featured view
        var rootGrid = new Grid();

        var contentHost = new ContentView { Content = new ContentView() };
        var defaultTrigger = new DataTrigger(typeof(ContentView))
        {
            Binding = new Binding("ConfigurationService.STYLE_REGION_FEATURED_VIEW"),
            Value = "False"
        };
        defaultTrigger.Setters.Add(new Setter { Property = ContentView.ContentProperty, Value = FindResource("Default") });
        contentHost.Triggers.Add(defaultTrigger);

        var featuredTrigger = new DataTrigger(typeof(ContentView))
        {
            Binding = new Binding("ConfigurationService.STYLE_REGION_FEATURED_VIEW"),
            Value = "True"
        };
        featuredTrigger.Setters.Add(new Setter { Property = ContentView.ContentProperty, Value = FindResource("Featured") });
        contentHost.Triggers.Add(featuredTrigger);
        rootGrid.Children.Add(contentHost);

        var closeButton = new ImageButton { StyleClass = new List<string> { "Close" } };
        closeButton.SetValue(VisualElement.ShadowProperty, FindResource("BoxShadow"));
        closeButton.TranslationY = 10;
        closeButton.HorizontalOptions = LayoutOptions.End;
        closeButton.VerticalOptions = LayoutOptions.Start;
        closeButton.Source = new FontImageSource
        {
            FontFamily = "FontAwesomeSolid",
            Glyph = (string)FindResource("times"),
            Color = (Color)FindResource("Gray600"),
            Size = 20
        };
        closeButton.SetBinding(ImageButton.CommandProperty, new Binding("CloseCommand"));
        closeButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Region", converter: (IValueConverter)FindResource("IsNotNullObjectConverter")));
        rootGrid.Children.Add(closeButton);

        Content = rootGrid;
    }

    /// <summary>
    /// Looks in the page's own resources first, then the application's. A key found in neither
    /// throws, so one missing key stops the page from being built.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;

        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;

        throw new KeyNotFoundException($"StaticResource not found for key {key}");
    }

    private object CreateDummyCardTemplate() => CreateMapTemplate().CreateContent();

    private object CreatePlaceholderTemplate() => CreateLoadingTemplate().CreateContent();

    /// <summary>
    /// A square tile of the featured view: the region's featured picture with its name on top;
    /// a tap chooses the region.
    /// </summary>
    private View CreateFeaturedItemTemplate()
    {
        var tile = new Border { Margin = new Thickness(8), Padding = new Thickness(0) };
        // Width and height share the same GridWidth binding, so every tile stays square.
        tile.SetBinding(VisualElement.WidthRequestProperty, new Binding(nameof(GridWidth), source: this));
        tile.SetBinding(VisualElement.HeightRequestProperty, new Binding(nameof(GridWidth), source: this));

        var tap = new TapGestureRecognizer();
        // Bound through the page because the tile's BindingContext is the region item, and "."
        // passes that item as the parameter.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectedCommand", source: this));
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        tile.GestureRecognizers.Add(tap);

        var content = new Grid();
        var image = new Image { Aspect = Aspect.AspectFill };
        image.SetBinding(Image.SourceProperty, new Binding("ImageFeatured"));
        content.Children.Add(image);

        var nameLabel = new Label
        {
            Margin = new Thickness(12),
            VerticalOptions = LayoutOptions.End,
            TextColor = Colors.White,
            StyleClass = new List<string> { "Bold" }
        };
        nameLabel.SetBinding(Label.TextProperty, new Binding("DisplayName"));
        content.Children.Add(nameLabel);

        tile.Content = content;
        return tile;
    }
}
