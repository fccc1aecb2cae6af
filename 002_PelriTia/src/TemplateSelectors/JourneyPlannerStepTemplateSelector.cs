/*
 * Maps a journey planner Step to a template by its travel_mode string, matching TRANSIT and
 * WALKING exactly and case-sensitively, with UnknownTemplate for any other mode, including null.
 */
using Microsoft.Maui.Controls;
using PelriTia.Models;

namespace PelriTia.TemplateSelectors;

public class JourneyPlannerStepTemplateSelector : DataTemplateSelector
{
    public DataTemplate TransitTemplate { get; set; }
    public DataTemplate WalkingTemplate { get; set; }
    public DataTemplate UnknownTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        // The direct cast throws for an item that is not a Step, and a null item fails on the
        // member access.
        if (((Step)item).travel_mode == "TRANSIT")
        {
            return TransitTemplate;
        }
        else if (((Step)item).travel_mode == "WALKING")
        {
            return WalkingTemplate;
        }
        return UnknownTemplate;
    }
}
