/*
 * Shows an order's details by binding the page's XAML to the supplied view model.
 */
namespace PelriTia.Views.Orders;

public partial class OrderDetailPage : ContentPage
{
    public OrderDetailPage(OrderDetailsViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
