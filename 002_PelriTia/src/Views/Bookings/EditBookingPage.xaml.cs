/*
 * Page code-behind bound to an EditBookingViewModel; tapping the outbound date focuses its control
 * and fills an empty date with now.
 */
namespace PelriTia.Views.Bookings;

public partial class EditBookingPage : ContentPage
{
	public EditBookingPage(EditBookingViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}

	private void OutboundDate_Tapped(object sender, TappedEventArgs e)
	{
		OutboundDate.Focus();
		// The cast assumes BindingContext is still the view model set in the constructor; an
		// existing date is never overwritten.
		if(!((EditBookingViewModel)BindingContext).Form.OutboundDate.HasValue)
			((EditBookingViewModel)BindingContext).Form.OutboundDate = DateTime.Now;

	}
}
