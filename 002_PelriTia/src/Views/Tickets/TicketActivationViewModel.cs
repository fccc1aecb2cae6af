/*
 * Supplies the activation popup's binding context: the ticket arrives from navigation query
 * parameters under the key "Ticket", and the appearing and disappearing hooks do nothing.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using PelriTia.Helpers;
using PelriTia.Models;

namespace PelriTia.Views.Tickets;

public partial class TicketActivationViewModel : BaseViewModel, IQueryAttributable
{
    /// <summary>
    /// The toolkit generates the public Ticket property with change notification from this field.
    /// </summary>
    [ObservableProperty]
    MyTicketItemViewModel ticket;

    public TicketActivationViewModel(IServiceProvider serviceProvider)
        : base(serviceProvider)
    {
    }

    /// <summary>
    /// Параметры переходов
    /// </summary>
    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        Ticket = query.GetValue<MyTicketItemViewModel>("Ticket");
    }


    internal override Task OnAppearing()
    {
        return Task.CompletedTask;
    }

    internal override Task OnDisappearing()
    {
        return Task.CompletedTask;
    }
}
