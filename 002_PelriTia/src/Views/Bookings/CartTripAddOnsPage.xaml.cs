namespace PelriTia.Views.Bookings;

public partial class CartTripAddOnsPage : ContentPage
{
	public CartTripAddOnsPage(CartTripAddOnsViewModel vm)
	{
		InitializeComponent();
		// Set here: the countdown title and the Appearing command bind through this page's
		// BindingContext.
		BindingContext = vm;
	}
}
