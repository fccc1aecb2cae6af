/*
 * Cart page that binds its injected view model and keeps a picker from holding focus.
 */
namespace PelriTia.Views.Payment;
public partial class CartPage : ContentPage
{
	public CartPage(CartViewModel vm)
	{
		InitializeComponent();

        BindingContext = vm;

    }

    private void FakePicker_Focused(object sender, FocusEventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            // The short delay lets the focus event finish before Unfocus runs, so the picker drops
            // focus just after gaining it.
            await Task.Delay(1);
            (sender as Picker)?.Unfocus();
        });
    }

    private void Checkout_Clicked(object sender, EventArgs e)
    {

    }
}
