/*
 * Builds the header view for each group in the bookings list. The view is a transparent grid
 * holding one label whose text is bound to the group's Heading. A data trigger on the grid
 * collapses its height when that heading is an empty string. Both the label and the trigger call
 * CreateHeadingBinding, so each gets its own binding instance.
 */
namespace PelriTia.Views.Bookings
{
    public partial class MyBookingsPage : global::Microsoft.Maui.Controls.ContentPage
    {
        private sealed partial class ListHeaderTemplateLoader
        {
            internal MyBookingsPage root;

            internal object LoadDataTemplate()
            {
                global::Microsoft.Maui.Controls.Grid headerGrid = new()
                {
                    StyleClass = new global::System.Collections.Generic.List<string> { "ListHeader" },
                    BackgroundColor = global::Microsoft.Maui.Graphics.Colors.Transparent
                };

                // When the bound heading equals "", the setter below forces the grid's height to
                // zero.
                global::Microsoft.Maui.Controls.DataTrigger emptyHeadingTrigger = new(typeof(global::Microsoft.Maui.Controls.Grid))
                {
                    Binding = CreateHeadingBinding(),
                    Value = ""
                };
                emptyHeadingTrigger.Setters.Add(new global::Microsoft.Maui.Controls.Setter
                {
                    // The value is cast to double because HeightRequest is a double property.
                    Property = global::Microsoft.Maui.Controls.VisualElement.HeightRequestProperty,
                    Value = (double)0
                });
                headerGrid.Triggers.Add(emptyHeadingTrigger);

                global::Microsoft.Maui.Controls.Label headingLabel = new()
                {
                    StyleClass = new global::System.Collections.Generic.List<string> { "ListHeader", "White" },
                    Margin = new global::Microsoft.Maui.Thickness(0)
                };
                headingLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, CreateHeadingBinding());

                headerGrid.Children.Add(headingLabel);
                return headerGrid;
            }

            /// <summary>
            /// The getter returns the group's Heading with true when a group is present. For a null
            /// context it returns default, reporting no value. The handler entry watches the group
            /// for "Heading" changes, so the label and trigger update when it changes.
            /// </summary>
            private static global::Microsoft.Maui.Controls.BindingBase CreateHeadingBinding()
            {
                return new global::Microsoft.Maui.Controls.Internals.TypedBinding<global::PelriTia.Models.GroupedItemsList, string>(
                    group => group != null ? (group.Heading, true) : default,
                    (group, value) =>
                    {
                        // Writes back only when a group is bound; with a null context the value is
                        // dropped.
                        if (group != null)
                            group.Heading = value;
                    },
                    new[]
                    {
                        new global::System.Tuple<global::System.Func<global::PelriTia.Models.GroupedItemsList, object>, string>(group => group, "Heading")
                    });
            }
        }
    }
}
