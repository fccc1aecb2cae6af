/*
 * Builds this page's XAML layout, then binds it to the supplied view model.
 */
using PelriTia.Models;
using PelriTia.Views._Templates;

namespace PelriTia.Views.Bookings;

public partial class CartAddOnsPage : ContentPage
{
	public CartAddOnsPage(CartAddOnsViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}
}
