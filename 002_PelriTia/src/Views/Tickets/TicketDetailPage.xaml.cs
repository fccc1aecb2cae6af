/*
 * Ticket detail page whose bindings read from the view model passed to its constructor.
 */
namespace PelriTia.Views.Tickets;
public partial class TicketDetailPage : ContentPage
{
    public TicketDetailPage(TicketDetailViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
