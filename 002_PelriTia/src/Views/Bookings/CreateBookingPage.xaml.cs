using Microsoft.Maui.Devices;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace PelriTia.Views.Bookings;

public partial class CreateBookingPage : ContentPage
{
    public CreateBookingPage(CreateBookingViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

#if ANDROID
    private void OutboundDate_Tapped(object sender, TappedEventArgs e)
    {
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            OutboundDate.Focus();
        }
        else
        {
            // Logic for Android
            var handler = OutboundDate.Handler as IDatePickerHandler;
            var platformView = handler?.PlatformView as MauiDatePicker;
            platformView?.PerformClick();
        }

        if ((BindingContext as CreateBookingViewModel).Form.OutboundDate == null)
            (BindingContext as CreateBookingViewModel).Form.OutboundDate = DateTime.Now;
    }

    private void ReturnDate_Tapped(object sender, TappedEventArgs e)
    {
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            ReturnDate.Focus();
        }
        else
        {
            // Logic for Android
            var handler = ReturnDate.Handler as IDatePickerHandler;
            var platformView = handler?.PlatformView as MauiDatePicker;
            platformView?.PerformClick();
        }

        if ((BindingContext as CreateBookingViewModel).Form.ReturnDate == null)
            (BindingContext as CreateBookingViewModel).Form.ReturnDate = (BindingContext as CreateBookingViewModel).Form.OutboundDate;
    }

    private void PurchaseDate_Tapped(object sender, TappedEventArgs e)
    {
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            PurchaseDate.Focus();
        }
        else
        {
            // Logic for Android
            var handler = PurchaseDate.Handler as IDatePickerHandler;
            var platformView = handler?.PlatformView as MauiDatePicker;
            platformView?.PerformClick();
        }

        if ((BindingContext as CreateBookingViewModel).Form.PurchaseDate == null)
            (BindingContext as CreateBookingViewModel).Form.PurchaseDate = DateTime.Now;
    }
#endif
}
