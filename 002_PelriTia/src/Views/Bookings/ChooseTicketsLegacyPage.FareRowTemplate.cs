/*
 * Builds one fare row in code. A grid shows the fare's name and total price on the left, and a
 * minus button, the cart count and a plus button on the right, with a one-unit-high separator line
 * below. Labels and command parameters bind to the row's own binding context. The button commands
 * bind to the BindingContext of the element named "CurrentPage" on root. Icons and colours come
 * from resources looked up on root and then on the application, so root must be set before
 * LoadDataTemplate runs.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace PelriTia.Views.Bookings {
    public partial class ChooseTicketsLegacyPage : ContentPage {

        private sealed partial class TicketRowTemplate {
            internal sealed partial class FareRowTemplate {
                /// <summary>
                /// Page that supplies both the named "CurrentPage" element for command bindings and
                /// the first resource dictionary searched by FindResource.
                /// </summary>
                internal ChooseTicketsLegacyPage root;
                internal object[] parentValues;


                /// <summary>
                /// Creates a new, unattached set of controls on each call and returns the outer
                /// vertical stack as the row's root view.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    var label1 = new Label ();
                    var label2 = new Label ();
                    var horizontalStackLayout1 = new HorizontalStackLayout ();
                    var imageButton1 = new ImageButton ();
                    var label3 = new Label ();
                    var imageButton2 = new ImageButton ();
                    var horizontalStackLayout2 = new HorizontalStackLayout ();
                    var grid1 = new Grid ();
                    var boxView1 = new BoxView ();
                    var verticalStackLayout1 = new VerticalStackLayout ();

                    // The star column takes whatever width is left for the name and price, and the
                    // auto column sizes to the button group, which keeps the buttons at the right
                    // edge.
                    grid1.ColumnDefinitions = new ColumnDefinitionCollection (new ColumnDefinition (GridLength.Star), new ColumnDefinition (GridLength.Auto));
                    grid1.ColumnSpacing = 10d;

                    Grid.SetColumn (horizontalStackLayout1, 0);
                    horizontalStackLayout1.Spacing = 5d;
                    horizontalStackLayout1.HorizontalOptions = LayoutOptions.StartAndExpand;
                    horizontalStackLayout1.VerticalOptions = LayoutOptions.Center;

                    label1.SetBinding (Label.TextProperty, new Binding ("Name"));
                    label1.StyleClass = new List<string> (1) { "ListTitle" };
                    label1.VerticalOptions = LayoutOptions.Center;
                    horizontalStackLayout1.Children.Add (label1);

                    label2.SetBinding (Label.TextProperty, new Binding ("Price.DisplayTotal"));
                    label2.StyleClass = new List<string> (1) { "ListText" };
                    label2.VerticalOptions = LayoutOptions.Center;
                    horizontalStackLayout1.Children.Add (label2);
                    grid1.Children.Add (horizontalStackLayout1);

                    Grid.SetColumn (horizontalStackLayout2, 1);
                    horizontalStackLayout2.Spacing = 0d;

                    // Path "." with a string source makes the binding value the literal "fas,
                    // minus". The converter turns it into the image source, with the primary
                    // colour resource as its parameter.
                    imageButton1.SetBinding (ImageButton.SourceProperty, new Binding (".",
                        converter: (IValueConverter)FindResource ("FontAwesomeConverter"),
                        converterParameter: FindResource ("ColorPrimary"),
                        source: "fas, minus"));
                    imageButton1.BackgroundColor = Colors.Transparent;
                    imageButton1.AutomationId = "Remove ticket";
                    // The row's binding context is the fare item, so the command is reached
                    // through the page element's BindingContext instead.
                    imageButton1.SetBinding (ImageButton.CommandProperty, new Binding ("BindingContext.RemoveTicketCommand", source: root.FindByName ("CurrentPage")));
                    // Passes the row's fare item to the command, so the command knows which fare
                    // to change.
                    imageButton1.SetBinding (ImageButton.CommandParameterProperty, new Binding ("."));
                    horizontalStackLayout2.Children.Add (imageButton1);

                    // Shows the current quantity between the two buttons. It refreshes only when
                    // the bound item reports a change to CountInCart.
                    label3.SetBinding (Label.TextProperty, new Binding ("CountInCart"));
                    label3.VerticalOptions = LayoutOptions.Center;
                    label3.StyleClass = new List<string> (2) { "Primary", "Bold" };
                    label3.FontSize = 20d;
                    horizontalStackLayout2.Children.Add (label3);

                    // Same icon binding as the minus button, with the "plus" glyph.
                    imageButton2.SetBinding (ImageButton.SourceProperty, new Binding (".",
                        converter: (IValueConverter)FindResource ("FontAwesomeConverter"),
                        converterParameter: FindResource ("ColorPrimary"),
                        source: "fas, plus"));
                    imageButton2.BackgroundColor = Colors.Transparent;
                    imageButton2.AutomationId = "Add ticket";
                    imageButton2.SetBinding (ImageButton.CommandProperty, new Binding ("BindingContext.AddTicketCommand", source: root.FindByName ("CurrentPage")));
                    imageButton2.SetBinding (ImageButton.CommandParameterProperty, new Binding ("."));
                    horizontalStackLayout2.Children.Add (imageButton2);
                    grid1.Children.Add (horizontalStackLayout2);
                    verticalStackLayout1.Children.Add (grid1);

                    boxView1.HeightRequest = 1d;
                    // If "ColorSeperator" is found in neither dictionary, FindResource returns
                    // null and the line gets no background colour.
                    boxView1.SetValue (VisualElement.BackgroundColorProperty, FindResource ("ColorSeperator"));
                    verticalStackLayout1.Children.Add (boxView1);
                    return verticalStackLayout1;
                }

                /// <summary>
                /// Searches the page's resources first, so a page-level key overrides an
                /// application-level key of the same name.
                /// </summary>
                private object FindResource (string key)
                {
                    if (root.Resources.TryGetValue (key, out var value))
                        return value;
                    // When Application.Current is null, value keeps the null left by the failed
                    // page lookup.
                    Application.Current?.Resources.TryGetValue (key, out value);
                    return value;
                }
            }
        }
    }
}
