using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using PelriTia.Models;

namespace PelriTia.Views.JourneyPlanner;

public partial class JourneyPlannerResultsPage : ContentPage
{
    /// <summary>
    /// Builds the visual for one journey option; every binding path is relative to the option's
    /// binding context, so the template only works with items exposing these member names.
    /// </summary>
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
        // The format wraps the date in brackets, e.g. 5 March 2025 shows as "(05/03/2025)".
        departureDateLabel.SetBinding(Label.TextProperty, new Binding("departure_date", stringFormat: "{0:(dd/MM/yyyy)}"));
        // The date is shown only when the flag is true, so same-day journeys show times alone.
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
        // Each step item is rendered by the shared steps template, and the flex wrap lets long
        // step lists continue on new lines.
        stepsLayout.SetValue(BindableLayout.ItemTemplateProperty, FindResource("JourneyPlannerStepsTemplate"));

        var stopwatchImage = new Image()
        {
            WidthRequest = 24.0,
            HeightRequest = 24.0
        };
        // Binding to "." with a string source passes the icon spec itself to the converter; the
        // grey colour resource is the converter parameter.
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

        // InputTransparent with CascadeInputTransparent makes the whole row, children included,
        // ignore touches so taps fall through to whatever hosts this template.
        Grid grid1 = new Grid()
        {
            ColumnSpacing = 10.0,
            Padding = new Thickness(15.0),
            InputTransparent = true,
            CascadeInputTransparent = true,
            ColumnDefinitions =
            {
                new ColumnDefinition()
                {
                    // Star lets the text column take all remaining width while the Auto column
                    // stays just wide enough for the arrow, keeping the arrow at the right edge.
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

        return grid1;
    }

    /// <summary>
    /// Looks in the page's resources first, then the application's, so a page entry overrides an
    /// app-wide one with the same key; returns null when neither has the key.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
