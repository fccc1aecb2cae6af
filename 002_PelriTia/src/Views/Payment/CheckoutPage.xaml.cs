/*
 * Builds the checkout page from its XAML and binds it to the supplied view model.
 */
using CommunityToolkit.Maui.Behaviors;

namespace PelriTia.Views.Payment;

public partial class CheckoutPage : ContentPage
{
    public CheckoutPage(CheckoutViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;
    }
}
