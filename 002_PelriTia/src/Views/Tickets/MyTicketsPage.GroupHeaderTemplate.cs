/*
 * Builds the template for ticket list group headers, each a grid holding one label bound to the
 * group's Key. Triggers compare that Key with the localized PurchasedJustNow string. On a match,
 * the grid turns white and the label takes the primary color. If the page's configuration service
 * also reports the free-tickets-only option as "True", the label shows ClaimedJustNow instead.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.Tickets
{
    public partial class MyTicketsPage : ContentPage
    {
        private DataTemplate CreateTicketGroupHeaderTemplate()
        {
            // The factory lambda runs once per header, so each header gets its own trigger and
            // setter instances and its own resource lookup.
            return new DataTemplate(() =>
            {
                var headerGrid = new Grid
                {
                    StyleClass = new List<string> { "ListHeader" }
                };

                var purchasedBackgroundTrigger = new DataTrigger(typeof(Grid))
                {
                    Binding = new Binding("Key"),
                    Value = AppResources.PurchasedJustNow
                };
                purchasedBackgroundTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Colors.White
                });
                headerGrid.Triggers.Add(purchasedBackgroundTrigger);

                var headerLabel = new Label();
                headerLabel.SetBinding(Label.TextProperty, new Binding("Key"));
                headerLabel.StyleClass = new List<string> { "ListHeader" };

                // Page resources take precedence over application resources, and a null
                // Application.Current leaves the setter value null. The color is resolved once
                // here, so later resource changes do not reach headers that already exist.
                object primaryColor = Resources.TryGetValue("ColorPrimary", out var pageColor)
                    ? pageColor
                    : Application.Current?.Resources["ColorPrimary"];

                var purchasedColorTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("Key"),
                    Value = AppResources.PurchasedJustNow
                };
                purchasedColorTrigger.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = primaryColor
                });
                headerLabel.Triggers.Add(purchasedColorTrigger);

                // Both conditions must hold, so a PurchasedJustNow group keeps its bound Key text
                // unless the option also matches "True".
                var claimedTextTrigger = new MultiTrigger(typeof(Label));
                claimedTextTrigger.Conditions.Add(new BindingCondition
                {
                    Binding = new Binding(
                        "BindingContext.ConfigurationService.OPTION_HAS_ONLY_FREE_TICKETS",
                        source: FindByName("CurrentPage")),
                    Value = "True"
                });
                claimedTextTrigger.Conditions.Add(new BindingCondition
                {
                    Binding = new Binding("Key"),
                    Value = AppResources.PurchasedJustNow
                });
                claimedTextTrigger.Setters.Add(new Setter
                {
                    Property = Label.TextProperty,
                    Value = AppResources.ClaimedJustNow
                });
                headerLabel.Triggers.Add(claimedTextTrigger);

                headerGrid.Children.Add(headerLabel);
                return headerGrid;
            });
        }
    }
}
