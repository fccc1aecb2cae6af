/*
 * Builds the page's XAML content and binds it to the supplied view model.
 */
namespace PelriTia.Views.Bookings;

public partial class CartPassengersPage : ContentPage
{
    public CartPassengersPage(CartPassengersViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
