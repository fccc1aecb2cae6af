/*
 * A ticket view model that reads only Id and TripId from the query, with loading and countdowns
 * inherited from the base class.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using PelriTia.Models;
using PelriTia.Services;

namespace PelriTia.Views.Tickets;

public partial class MTicketViewModel : BaseTicketViewModel
{

    public MTicketViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        
    }
    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        TicketId = query.ContainsKey("Id") ? (int)query["Id"] : 0;
        // The int? cast accepts both a null value and an int.
        TripId = query.ContainsKey("TripId") ? (int?)query["TripId"] : null;

    }

    internal override async Task OnAppearing()
    {
        // Delegates to the base method, which blocks payment and starts the load.
        base.OnAppearing();
    }
}
