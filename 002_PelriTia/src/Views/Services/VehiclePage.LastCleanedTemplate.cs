/*
 * Builds a data template for a row pairing a broom icon with a "Last cleaned" label inside the
 * VehiclePage popup. The row takes its binding context from the element named CurrentPage, so the
 * label's VehicleInfo paths resolve against that page's context rather than the templated item.
 * Converters and the icon colour come from FindResource, which checks the popup's resources before
 * the application's.
 */
namespace PelriTia.Views.Services
{
    using System.Collections.Generic;
    using CommunityToolkit.Maui.Views;
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;

    public partial class VehiclePage : Popup
    {
        /// <summary>
        /// Builds the template showing when the vehicle was last cleaned.
        /// </summary>
        private DataTemplate CreateLastCleanedTemplate()
        {
            // The factory runs on each inflation, so every row gets its own layout, icon and
            // label.
            return new DataTemplate(() =>
            {
                var layout = new HorizontalStackLayout { Spacing = 3d };
                layout.SetBinding(
                    BindableObject.BindingContextProperty,
                    new Binding("BindingContext", source: this.FindByName<ContentPage>("CurrentPage")));

                var icon = new Image
                {
                    WidthRequest = 16d,
                    HeightRequest = 16d,
                };
                // Path "." with a string source binds the literal "fas, broom" itself, handing it
                // and the primary colour to the converter.
                icon.SetBinding(
                    Image.SourceProperty,
                    new Binding(
                        ".",
                        converter: (IValueConverter)FindResource("FontAwesomeConverter"),
                        converterParameter: FindResource("ColorPrimary"),
                        source: "fas, broom"));
                layout.Children.Add(icon);

                var label = new Label
                {
                    StyleClass = new List<string> { "Small" },
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalTextAlignment = TextAlignment.Center,
                };
                label.SetBinding(
                    Label.TextProperty,
                    new Binding("VehicleInfo.LastCleanedHumanised", stringFormat: "Last cleaned {0}"));
                // Visibility follows the raw LastCleaned value, while the text uses the humanised
                // form.
                label.SetBinding(
                    VisualElement.IsVisibleProperty,
                    new Binding("VehicleInfo.LastCleaned", converter: (IValueConverter)FindResource("NullToBoolConverter")));
                layout.Children.Add(label);

                return layout;
            });
        }

        private object FindResource(string key)
        {
            // Popup resources win over application resources with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return appValue;
            }

            // A missing key yields null, so the casts above pass a null converter.
            return null;
        }
    }
}
