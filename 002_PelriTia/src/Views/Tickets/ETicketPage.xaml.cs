/*
 * Builds the e-ticket page and binds its XAML to the view model it receives.
 */
using PelriTia.ViewModels.Booking;

namespace PelriTia.Views.Tickets
{
    public partial class ETicketPage
    {
        public ETicketPage(ETicketViewModel vm)
        {
            InitializeComponent();
            BindingContext = vm;
        }
    }
}
