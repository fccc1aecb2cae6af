/*
 * Maps a ticket's Status to one of five templates, with UnknownTemplate for any other status. Each
 * branch casts the item directly, so it must be a MyTicketItemViewModel, or the cast throws.
 */
using Microsoft.Maui.Controls;
using PelriTia.Models;

namespace PelriTia.TemplateSelectors;

public class TicketDataTemplateSelector : DataTemplateSelector
{
    public DataTemplate ActiveTemplate { get; set; }
    public DataTemplate InactiveTemplate { get; set; }
    public DataTemplate PendingTemplate { get; set; }
    public DataTemplate PausedTemplate { get; set; }
    public DataTemplate ExpiredTemplate { get; set; }
    public DataTemplate UnknownTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        if (((MyTicketItemViewModel)item).Status == TicketStatus.Active)
        {
            return ActiveTemplate;
        }
        else if (((MyTicketItemViewModel)item).Status == TicketStatus.Purchased)
        {
            // Purchased tickets use InactiveTemplate; there is no template named for the Purchased
            // status itself.
            return InactiveTemplate;
        }
        else if (((MyTicketItemViewModel)item).Status == TicketStatus.Expired)
        {
            return ExpiredTemplate;
        }
        else if (((MyTicketItemViewModel)item).Status == TicketStatus.Pending)
        {
            return PendingTemplate;
        }
        else if (((MyTicketItemViewModel)item).Status == TicketStatus.Paused)
        {
            return PausedTemplate;
        }
        // Reached for any status not tested above, so a new TicketStatus value shows as unknown
        // until a branch is added.
        return UnknownTemplate;
    }
}
