/*
 * Confirmation popup for ticket activation that yields a bool: Cancel closes it with false and
 * Activate with true, both through the popup service held by its view model.
 */
using CommunityToolkit.Maui.Views;
using PelriTia.Helpers;

namespace PelriTia.Views.Tickets;

public partial class TicketActivationPopup : Popup<bool>
{
	public TicketActivationPopup(TicketActivationViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}

    private void Cancel_Clicked(object sender, EventArgs e)
    {
        ((TicketActivationViewModel)BindingContext).popupService.ClosePopupAsync(Shell.Current, false);
    }

    private void Activate_Clicked(object sender, EventArgs e)
    {
        ((TicketActivationViewModel)BindingContext).popupService.ClosePopupAsync(Shell.Current, true);
    }
}
