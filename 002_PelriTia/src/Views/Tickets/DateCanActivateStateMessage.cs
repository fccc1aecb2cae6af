using PelriTia.Models;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.Tickets;

/// <summary>
/// Says on a purchased ticket's card why it cannot be activated yet: its direct debit is unpaid,
/// or its activation date has not come. Hidden while the ticket can be activated.
/// </summary>
public class DateCanActivateStateMessage : ContentView
{
    private readonly Label message = new() { StyleClass = ["TicketText", "Center"], Margin = 15 };

    public DateCanActivateStateMessage()
    {
        Content = message;
        IsVisible = false;
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        var ticket = BindingContext as MyTicketItemViewModel;
        var state = ticket?.DateCanActivateState ?? DateCanActivateState.OK;

        IsVisible = state != DateCanActivateState.OK;
        message.Text = state == DateCanActivateState.PaymentError
            ? AppResources.CannotActivatePaymentNotProcessed
            : AppResources.TicketCannotBeActivatedUntil.Replace("'Date'", $"{ticket?.ActivationAfterDate:d}");
    }
}
