/*
 * Builds the view for one region entry in a list, entirely in code. The result is a padded grid
 * that responds to taps. It wraps a bordered three-column row: an optional image, the name and
 * type text, and a right-arrow icon. Resources are looked up on the page first and then on the
 * application. The tap runs the page's selection command with the tapped item.
 */
#pragma warning disable

namespace PelriTia.Views.Region;

using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

public partial class RegionPage : ContentPage
{
    private View CreateRegionItemTemplate()
    {
        // Page resources win over application resources with the same key. If there is no current
        // application, the result is null.
        object Resource(string key) =>
            Resources.TryGetValue(key, out var value) ? value : Application.Current?.Resources[key];

        var itemGrid = new Grid
        {
            Padding = new Thickness(15, 0, 15, 15)
        };

        var tapGesture = new TapGestureRecognizer();
        // The source is the page rather than the item, because the item's context is the data
        // object. The path therefore reaches the page's BindingContext for the command. Binding
        // the parameter to "." passes the tapped data object itself.
        tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectedCommand", source: this));
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        itemGrid.GestureRecognizers.Add(tapGesture);

        var border = new Border
        {
            Padding = new Thickness(20),
            StrokeThickness = 1
        };
        border.SetValue(Border.StrokeProperty, Resource("ColorSeperator"));

        var contentGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(12))),
            ColumnSpacing = 10,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetRow(contentGrid, 0);

        var regionImage = new Image
        {
            WidthRequest = 50,
            HeightRequest = 50,
            Aspect = Aspect.AspectFit
        };
        Grid.SetColumn(regionImage, 0);
        regionImage.SetBinding(Image.SourceProperty, new Binding("Image"));
        // Visibility follows a setting on the page's ConfigurationService. If that path cannot be
        // resolved, the "False" fallback hides the image.
        regionImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("ConfigurationService.STYLE_FLYOUT_REGION_IMAGE", source: this)
        {
            FallbackValue = "False"
        });
        contentGrid.Children.Add(regionImage);

        var textStack = new VerticalStackLayout
        {
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(textStack, 1);

        var nameLabel = new Label
        {
            LineBreakMode = LineBreakMode.TailTruncation,
            StyleClass = new List<string> { "ListTitle" }
        };
        nameLabel.SetBinding(Label.TextProperty, new Binding("DisplayName"));
        textStack.Children.Add(nameLabel);

        var typeLabel = new Label
        {
            LineBreakMode = LineBreakMode.TailTruncation,
            StyleClass = new List<string> { "ListText" }
        };
        typeLabel.SetBinding(Label.TextProperty, new Binding("Type"));
        textStack.Children.Add(typeLabel);

        contentGrid.Children.Add(textStack);

        var arrowImage = new Image();
        Grid.SetColumn(arrowImage, 2);
        // Path "." on a fixed string source hands "fas, angle-right" to the converter, along with
        // the grey colour as its parameter, to produce the arrow image. Its column is fixed at 12
        // units wide.
        arrowImage.SetBinding(Image.SourceProperty, new Binding(
            ".",
            converter: (IValueConverter)Resource("FontAwesomeConverter"),
            converterParameter: Resource("ColorGrey"),
            source: "fas, angle-right"));
        contentGrid.Children.Add(arrowImage);

        border.Content = contentGrid;
        itemGrid.Children.Add(border);

        return itemGrid;
    }
}
