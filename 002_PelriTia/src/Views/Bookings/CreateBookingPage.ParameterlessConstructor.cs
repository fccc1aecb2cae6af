/*
 * Builds the booking page by resolving its view model from the app's service provider, loading the
 * markup, then limiting both date pickers to ranges that end six months after today.
 */
using Microsoft.Extensions.DependencyInjection;
using PelriTia.Converters;
using PelriTia.Models;
using PelriTia.Views._Controls;

namespace PelriTia.Views.Bookings;

public partial class CreateBookingPage : ContentPage
{

    #region Delegates

    private static readonly Func<CreateBookingViewModel, DateTime> GetMinimumOutboundDate = vm =>
        vm.Form.MinOutboundDate;

    #endregion




    public CreateBookingPage()
    {
        BindingContext = PelriTiaApp.serviceProvider.GetRequiredService<CreateBookingViewModel>();

        InitializeComponent();

        // This must follow InitializeComponent, because the named pickers exist only once the
        // markup has loaded.
        OutboundDate.MinimumDate = GetMinimumOutboundDate((CreateBookingViewModel)BindingContext);
        OutboundDate.MaximumDate = DateTime.Today.AddMonths(6);

        PurchaseDate.MinimumDate = DateTime.Today;
        PurchaseDate.MaximumDate = DateTime.Today.AddMonths(6);
    }
}
