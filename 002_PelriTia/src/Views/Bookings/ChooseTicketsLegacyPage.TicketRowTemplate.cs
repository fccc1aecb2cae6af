/*
 * Builds, in code, the visual tree for one ticket row and returns it as the row's root layout. The
 * row has a header with the image, name and content, then a bindable list of fares, then a terms
 * button and a one-pixel separator. Resources are looked up on the page first and then on the
 * application. Both fields must be set before LoadDataTemplate runs; each fare row gets them
 * through FareRowTemplate, with this row's elements added in front of the inherited chain.
 */
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace PelriTia.Views.Bookings;

public partial class ChooseTicketsLegacyPage
{
    private sealed partial class TicketRowTemplate
    {
        /// <summary>
        /// Used for resource lookup and to find the element named "CurrentPage" that the terms
        /// button's command binding goes through.
        /// </summary>
        internal ChooseTicketsLegacyPage root;
        /// <summary>
        /// Enclosing template objects, innermost first; a null array would make the Concat call
        /// below throw.
        /// </summary>
        internal object[] parentValues;

        internal object LoadDataTemplate()
        {
            // A page-level entry shadows an application one with the same key; a key found in
            // neither makes the application dictionary's indexer throw.
            object FindResource(string key)
            {
                if (root is VisualElement page && page.Resources.TryGetValue(key, out var value))
                    return value;
                return Application.Current.Resources[key];
            }

            var layout = new VerticalStackLayout { Spacing = 0.0 };

            var contentLayout = new VerticalStackLayout { Padding = new Thickness(15.0) };

            var headerGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(new GridLength(50.0)),
                    new ColumnDefinition(GridLength.Star)),
                ColumnSpacing = 10.0,
            };

            var ticketImage = new Image
            {
                Aspect = Aspect.AspectFit,
                WidthRequest = 50.0,
            };
            Grid.SetColumn(ticketImage, 0);
            ticketImage.SetBinding(Image.SourceProperty,
                new Binding("Image", converter: (IValueConverter)FindResource("EnsureHttpConverter")));
            headerGrid.Children.Add(ticketImage);

            var titleLayout = new VerticalStackLayout
            {
                Spacing = 0.0,
                VerticalOptions = LayoutOptions.Center,
            };
            Grid.SetColumn(titleLayout, 1);

            var nameLabel = new Label { StyleClass = new[] { "ListTilte", "Bold" } };
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            titleLayout.Children.Add(nameLabel);

            var contentLabel = new Label { StyleClass = new[] { "SubHeader" } };
            contentLabel.SetBinding(Label.TextProperty, new Binding("Content"));
            titleLayout.Children.Add(contentLabel);

            headerGrid.Children.Add(titleLayout);
            contentLayout.Children.Add(headerGrid);

            var faresLayout = new VerticalStackLayout { Spacing = 5.0 };
            // Each item in the ticket's Fares becomes one child built from fareTemplate.
            faresLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Fares"));

            var fareTemplate = new DataTemplate();
            // For example, with two inherited values the fare row gets six, starting with
            // fareTemplate, faresLayout, contentLayout and layout.
            var fareLoader = new FareRowTemplate
            {
                root = root,
                parentValues = new object[] { fareTemplate, faresLayout, contentLayout, layout }.Concat(parentValues).ToArray(),
            };
            fareTemplate.LoadTemplate = fareLoader.LoadDataTemplate;
            BindableLayout.SetItemTemplate(faresLayout, fareTemplate);
            contentLayout.Children.Add(faresLayout);

            var termsButton = new Button
            {
                Text = global::PelriTia.Resources.StringResources.AppResources.TermsAndConditions,
                StyleClass = new[] { "Text" },
                HorizontalOptions = LayoutOptions.Start,
                HeightRequest = 35.0,
            };
            // With path "." and a string source, the converter receives the icon text itself and
            // ColorPrimary as its parameter.
            termsButton.SetBinding(Button.ImageSourceProperty,
                new Binding(".",
                    converter: (IValueConverter)FindResource("FontAwesomeConverter"),
                    converterParameter: FindResource("ColorPrimary"),
                    source: "fas, info-circle"));
            // The row's context is the ticket, so the command is taken from the page's binding
            // context while the ticket's Terms is passed as the parameter.
            termsButton.SetBinding(Button.CommandProperty,
                new Binding("BindingContext.ShowTermsCommand",
                    source: root.FindByName("CurrentPage")));
            termsButton.SetBinding(Button.CommandParameterProperty, new Binding("Terms"));
            contentLayout.Children.Add(termsButton);

            layout.Children.Add(contentLayout);

            var separator = new BoxView
            {
                HeightRequest = 1.0,
            };
            separator.SetValue(VisualElement.BackgroundColorProperty, FindResource("ColorSeperator"));
            layout.Children.Add(separator);

            return layout;
        }
    }
}
