/*
 * Builds the visual for one journey step as a horizontal row: a transport icon, a coloured line
 * badge and an arrow leading to the next step. Every value comes from bindings on the step's data,
 * such as travel_mode, transit_details and IsLast, so one template serves every step. Data
 * triggers switch the icon or the badge text when the bound data matches. Converters and colours
 * are looked up by key through FindResource, first on the owning page and then on the application.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace PelriTia.Views.JourneyPlanner;

public partial class JourneyPlannerResultsPage : ContentPage
{
    private sealed partial class StepChipTemplate
    {
        /// <summary>
        /// Page whose Resources FindResource searches first; while it is null, only the
        /// application's resources are searched.
        /// </summary>
        internal JourneyPlannerResultsPage root;

        /// <summary>
        /// Creates a new element tree on each call and returns it as object; a missing resource key
        /// makes this call throw.
        /// </summary>
        internal object LoadDataTemplate()
        {
            // InputTransparent together with CascadeInputTransparent lets touches pass through the
            // row and all its children to whatever hosts the row.
            HorizontalStackLayout stepLayout = new HorizontalStackLayout
            {
                Margin = new Thickness(0.0, 2.0, 0.0, 2.0),
                HeightRequest = 25.0,
                Spacing = 5.0,
                InputTransparent = true,
                CascadeInputTransparent = true
            };

            // Transport icon of the step
            Image modeIcon = new Image
            {
                WidthRequest = 24.0,
                HeightRequest = 24.0,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit
            };
            modeIcon.SetBinding(Image.SourceProperty, new Binding("transit_details.line.vehicle.icon", stringFormat: "https:{0}"));

            // Replaces the remote icon with local_icon when the converted local_icon value matches
            // "True"; the replacement gets the same "https:" prefix.
            DataTrigger localIconTrigger = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("transit_details.line.vehicle.local_icon", converter: (IValueConverter)FindResource("NullToBoolConverter")),
                Value = "True"
            };
            localIconTrigger.Setters.Add(new Setter
            {
                Property = Image.SourceProperty,
                Value = new Binding("transit_details.line.vehicle.local_icon", stringFormat: "https:{0}")
            });
            modeIcon.Triggers.Add(localIconTrigger);

            // Walking steps get a glyph in place of any vehicle icon.
            DataTrigger walkingTrigger = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("travel_mode"),
                Value = "WALKING"
            };
            walkingTrigger.Setters.Add(new Setter
            {
                Property = Image.SourceProperty,
                Value = new Binding(".",
                    converter: (IValueConverter)FindResource("FontAwesomeConverter"),
                    converterParameter: FindResource("ColorGrey"),
                    source: "fas, walking")
            });
            modeIcon.Triggers.Add(walkingTrigger);

            stepLayout.Children.Add(modeIcon);

            // Line badge, shown only for transit steps
            VerticalStackLayout lineLayout = new VerticalStackLayout();
            // The badge shows only when the converter accepts transit_details, so a walking step
            // without transit details shows only its icon.
            lineLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("transit_details", converter: (IValueConverter)FindResource("IsNotNullObjectConverter")));

            Border lineBorder = new Border
            {
                Padding = new Thickness(0.0)
            };
            lineBorder.SetBinding(VisualElement.BackgroundColorProperty, new Binding("transit_details.line.color"));

            Label lineLabel = new Label
            {
                Margin = new Thickness(10.0, 3.0, 10.0, 3.0),
                FontSize = 14.0,
                LineBreakMode = LineBreakMode.NoWrap
            };
            lineLabel.SetBinding(Label.TextProperty, new Binding("transit_details.line.name"));
            lineLabel.SetBinding(Label.TextColorProperty, new Binding("transit_details.line.text_color"));

            // When short_name passes the check, it replaces the full line name.
            DataTrigger shortNameTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("transit_details.line.short_name", converter: (IValueConverter)FindResource("NullToBoolConverter")),
                Value = "True"
            };
            shortNameTrigger.Setters.Add(new Setter
            {
                Property = Label.TextProperty,
                Value = new Binding("transit_details.line.short_name")
            });
            lineLabel.Triggers.Add(shortNameTrigger);

            lineBorder.Content = lineLabel;
            lineLayout.Children.Add(lineBorder);
            stepLayout.Children.Add(lineLayout);

            // Arrow to the next step, hidden for the last one
            Image nextArrow = new Image
            {
                WidthRequest = 24.0,
                HeightRequest = 24.0,
                VerticalOptions = LayoutOptions.Center
            };
            nextArrow.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLast", converter: (IValueConverter)FindResource("BoolInverseConverter")));
            // The glyph is built the same way as the walking icon, from the literal "fas,
            // angle-right".
            nextArrow.SetBinding(Image.SourceProperty, new Binding(".",
                converter: (IValueConverter)FindResource("FontAwesomeConverter"),
                converterParameter: FindResource("ColorGrey"),
                source: "fas, angle-right"));

            stepLayout.Children.Add(nextArrow);

            return stepLayout;
        }

        /// <summary>
        /// Searches the page's Resources, then the current application's Resources, and throws
        /// KeyNotFoundException naming the key if neither has it.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (root is VisualElement element && element.Resources.TryGetValue(key, out value))
                return value;
            Application application = Application.Current;
            if (application != null && application.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
