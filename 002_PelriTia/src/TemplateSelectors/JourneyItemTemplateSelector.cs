/*
 * Chooses TripSpecificJourneyItem only for a JourneyItem whose BeenThere and There are both set;
 * every other item gets JourneyItemTemplate.
 */
using MibeNo;
using Microsoft.Maui.Controls;

namespace PelriTia.TemplateSelectors;
internal class JourneyItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate JourneyItemTemplate { get; set; }
    public DataTemplate TripSpecificJourneyItem { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        // The as cast yields null instead of throwing for other item types, so those items and
        // null items reach the fallback.
        var journeyItem = item as JourneyItem;

        if (journeyItem != null)
        {
            if (journeyItem.BeenThere != null && journeyItem.There != null)
            {
                return TripSpecificJourneyItem;
            }
        }
        return JourneyItemTemplate;
    }
}
