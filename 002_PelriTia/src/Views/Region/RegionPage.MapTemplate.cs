/*
 * Builds a data template that shows the map background image, cropped to fill, inside two nested
 * borders sized as a square whose width comes from the enclosing RegionPage's GridWidth.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace PelriTia.Views.Region;

public partial class RegionPage : ContentPage
{
    private static DataTemplate CreateMapTemplate() => new DataTemplate(() =>
    {
        var image = new Image
        {
            Source = ImageSource.FromFile("bg_map"),
            Aspect = Aspect.AspectFill
        };

        var innerBorder = new Border
        {
            Margin = new Thickness(0),
            Padding = new Thickness(0),
            Content = image
        };

        var border = new Border
        {
            Margin = new Thickness(8),
            Padding = new Thickness(0),
            Content = innerBorder
        };

        // Height follows the border's rendered Width rather than its WidthRequest, so the square
        // only takes shape after a layout pass has set that width.
        border.SetBinding(VisualElement.HeightRequestProperty,
            new Binding("Width", source: RelativeBindingSource.Self));
        border.SetBinding(VisualElement.WidthRequestProperty,
            new Binding(nameof(GridWidth),
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(RegionPage))));

        return border;
    });
}
