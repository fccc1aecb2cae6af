using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Storage;

namespace PelriTia.Views.Bookings;

public partial class CartSummaryPage : ContentPage
{
    /// <summary>
    /// View model arrives through the constructor, so the page must be resolved from dependency
    /// injection.
    /// </summary>
    public CartSummaryPage(CartSummaryViewModel vm)
	{
		InitializeComponent();
        // Set after InitializeComponent so the bindings it builds resolve against this view model.
        BindingContext = vm;
	}
}
