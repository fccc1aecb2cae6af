/*
 * Shows orders whose Pending is true with PendingOrderTemplate and every other order with
 * OrderTemplate; the item must be an OrderItemViewModel, or the cast throws.
 */
using Microsoft.Maui.Controls;
using PelriTia.Models;

namespace PelriTia.TemplateSelectors;

public class OrderTemplateSelector : DataTemplateSelector
{
    public DataTemplate OrderTemplate { get; set; }
    public DataTemplate PendingOrderTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object i, BindableObject container)
    {
        var order = (OrderItemViewModel)i;

        if (order.Pending == true)
        {
            return PendingOrderTemplate;
        }

        return OrderTemplate;
    }
}
