/*
 * Builds the journey results page in code, with a header bound to Origin and Destination above a
 * list bound to Results.routes. Each route is drawn as a tappable card. The card's legs use a
 * nested leg template, and each leg's steps use the "JourneyPlannerStepsTemplate" chip template
 * held in the page resources. The page's Appearing event runs the view model's OnAppearingCommand.
 * Colours, fonts and the converter are looked up through FindResource, which checks the page
 * resources before the application's.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using CommunityToolkit.Maui.Behaviors;
using PelriTia.Models;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.JourneyPlanner;

public partial class JourneyPlannerResultsPage : ContentPage
{
    public JourneyPlannerResultsPage(JourneyPlannerResultsViewModel vm)
    {
        InitializeComponent();
        // Every binding built in InitializeComponent inherits this view model through the element
        // tree, so setting it after the tree exists is enough.
        BindingContext = vm;
    }

    /// <summary>
    /// The step chip template goes into the page's resources first, because each leg looks it up
    /// when it is drawn.
    /// </summary>
    private void InitializeComponent()
    {
        Resources = new ResourceDictionary
        {
            { "JourneyPlannerStepsTemplate", new DataTemplate(new StepChipTemplate { root = this }.LoadDataTemplate) },
        };

        Title = AppResources.Journeys;

        // The routes are read from the journey planner service when the page appears.
        var appearingBehavior = new EventToCommandBehavior { EventName = "Appearing" };
        appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("OnAppearingCommand"));
        appearingBehavior.SetBinding(BindingContextProperty, new Binding("BindingContext", source: this));
        Behaviors.Add(appearingBehavior);

        var originLabel = new Label { StyleClass = new List<string> { "Heading2" } };
        originLabel.SetBinding(Label.TextProperty, new Binding("Origin"));
        var destinationLabel = new Label { StyleClass = new List<string> { "Heading2" } };
        destinationLabel.SetBinding(Label.TextProperty, new Binding("Destination"));
        var header = new VerticalStackLayout
        {
            Padding = new Thickness(20, 10),
            Spacing = 5,
            Children = { originLabel, new Label { Text = "to", StyleClass = new List<string> { "Muted" } }, destinationLabel }
        };

        var routes = new CollectionView
        {
            SelectionMode = SelectionMode.None,
            ItemTemplate = new DataTemplate(CreateRouteTemplateContent),
            EmptyView = new Label { Text = "No routes found", StyleClass = new List<string> { "NoItems" }, Padding = new Thickness(20) }
        };
        routes.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Results.routes"));
        Grid.SetRow(routes, 1);

        Content = new Grid
        {
            RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) },
            Children = { header, routes }
        };
    }

    /// <summary>
    /// One route: its legs drawn with the leg template, the whole card opening the route's detail.
    /// </summary>
    private View CreateRouteTemplateContent()
    {
        var legsLayout = new VerticalStackLayout();
        // "legs" resolves against the route item that is the card's binding context, so each
        // route's legs feed this stack.
        legsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("legs"));
        BindableLayout.SetItemTemplate(legsLayout, new DataTemplate(CreateLegTemplateContent));

        var tap = new TapGestureRecognizer();
        // The tap's binding context is the route, so the command is reached through the page
        // (source: this) and its BindingContext, which is the view model's ItemSelectedCommand.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ItemSelectedCommand", source: this));
        // "." passes the tapped route item itself as the command parameter.
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

        var separator = new BoxView { HeightRequest = 1 };
        // If neither resource dictionary holds the key, FindResource returns null and the
        // separator gets no background colour.
        separator.SetValue(VisualElement.BackgroundColorProperty, FindResource("ColorSeperator"));

        var card = new VerticalStackLayout { Children = { legsLayout, separator } };
        // The tap is attached to the whole card, and the leg grids are input transparent,
        // cascading to their children, so a tap anywhere on a leg reaches this recognizer.
        card.GestureRecognizers.Add(tap);
        return card;
    }

    private Grid CreateLegTemplateContent()
    {
        var departsLabel = new Label()
        {
            Text = "Departs:"
        };
        departsLabel.SetValue(Label.FontFamilyProperty, FindResource("FontDefaultMedium"));

        var departureTimeLabel = new Label();
        departureTimeLabel.SetBinding(Label.TextProperty, new Binding("departure_time.text"));

        var departureDateLabel = new Label()
        {
            StyleClass = new List<string>
            {
                "Muted",
                "Small"
            }
        };
        // The format wraps the date in parentheses in day/month/year order.
        departureDateLabel.SetBinding(Label.TextProperty, new Binding("departure_date", stringFormat: "{0:(dd/MM/yyyy)}"));
        // The date is shown only when the leg's departure_date_is_different is true.
        departureDateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("departure_date_is_different"));

        var arrivesLabel = new Label()
        {
            Text = "Arrives:"
        };
        arrivesLabel.SetValue(Label.FontFamilyProperty, FindResource("FontDefaultMedium"));

        var arrivalTimeLabel = new Label();
        arrivalTimeLabel.SetBinding(Label.TextProperty, new Binding("arrival_time.text"));

        var stepsLayout = new FlexLayout()
        {
            Direction = FlexDirection.Row,
            Wrap = FlexWrap.Wrap
        };
        stepsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("steps"));
        // Reads the chip template from the page resources, which InitializeComponent fills before
        // any leg is realized.
        stepsLayout.SetValue(BindableLayout.ItemTemplateProperty, FindResource("JourneyPlannerStepsTemplate"));

        var stopwatchImage = new Image()
        {
            WidthRequest = 24.0,
            HeightRequest = 24.0
        };
        // The path "." with a string source hands "fas, stopwatch" to FontAwesomeConverter, with
        // ColorGrey as its parameter, so the icon never depends on the leg data.
        stopwatchImage.SetBinding(Image.SourceProperty, new Binding(
            ".",
            converter: (IValueConverter)FindResource("FontAwesomeConverter"),
            converterParameter: FindResource("ColorGrey"),
            source: "fas, stopwatch"));

        var durationLabel = new Label()
        {
            VerticalOptions = LayoutOptions.Center
        };
        durationLabel.SetBinding(Label.TextProperty, new Binding("duration.text"));
        durationLabel.SetValue(Label.TextColorProperty, FindResource("ColorTextExtraMuted"));

        var detailsImage = new Image()
        {
            WidthRequest = 24.0,
            HeightRequest = 24.0,
            VerticalOptions = LayoutOptions.Center
        };
        detailsImage.SetBinding(Image.SourceProperty, new Binding(
            ".",
            converter: (IValueConverter)FindResource("FontAwesomeConverter"),
            converterParameter: FindResource("ColorGrey"),
            source: "fas, angle-right"));
        // Column 1 is the Auto column, which keeps the arrow at the right while the leg details
        // fill the Star column 0.
        Grid.SetColumn(detailsImage, 1);

        var contentGrid = new Grid()
        {
            Children =
            {
                new VerticalStackLayout()
                {
                    Spacing = 5.0,
                    Children =
                    {
                        new HorizontalStackLayout()
                        {
                            Spacing = 5.0,
                            Children =
                            {
                                departsLabel,
                                departureTimeLabel,
                                departureDateLabel,
                                arrivesLabel,
                                arrivalTimeLabel
                            }
                        },
                        stepsLayout,
                        new HorizontalStackLayout()
                        {
                            Spacing = 5.0,
                            Children =
                            {
                                stopwatchImage,
                                durationLabel
                            }
                        }
                    }
                }
            }
        };
        Grid.SetColumn(contentGrid, 0);

        // InputTransparent with CascadeInputTransparent lets taps on any child pass through to the
        // card's gesture recognizer.
        return new Grid()
        {
            ColumnSpacing = 10.0,
            Padding = new Thickness(15.0),
            InputTransparent = true,
            CascadeInputTransparent = true,
            ColumnDefinitions =
            {
                new ColumnDefinition()
                {
                    Width = GridLength.Star
                },
                new ColumnDefinition()
                {
                    Width = GridLength.Auto
                }
            },
            Children =
            {
                contentGrid,
                detailsImage
            }
        };
    }

    private object FindResource(string key)
    {
        // The page resources hold only the chip template, so every other key falls through to the
        // application resources.
        if (Resources.TryGetValue(key, out var value))
            return value;
        // Application.Current is checked for null before its resources are read.
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
