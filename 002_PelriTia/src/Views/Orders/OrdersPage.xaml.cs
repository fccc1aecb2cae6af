/*
 * Builds the orders page from its XAML and binds it to the given view model.
 */
using CommunityToolkit.Maui.Behaviors;

namespace PelriTia.Views.Orders;

public partial class OrdersPage : ContentPage
{
    public OrdersPage(OrdersViewModel vm)
    {
        InitializeComponent();

        BindingContext = vm;
    }
}
