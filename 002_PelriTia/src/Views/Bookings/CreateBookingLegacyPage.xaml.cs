using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace PelriTia.Views.Bookings;

public partial class CreateBookingLegacyPage : ContentPage
{
	/// <summary>
	/// The view model is injected and becomes the BindingContext, and both tap handlers cast
	/// BindingContext back to CreateBookingLegacyViewModel, so replacing it with another type makes
	/// them throw.
	/// </summary>
	public CreateBookingLegacyPage(CreateBookingLegacyViewModel vm)
	{
		InitializeComponent();
		InitializeBindings();
		BindingContext = vm;
	}

    private void OutboundDate_Tapped(object sender, TappedEventArgs e)
    {
        // Focus if it is iOS
        if(Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS)
        {
            // The picker is opened before an empty date is filled in, so the default set after
            // this call only shows once the binding updates.
            OutboundDate.Focus();
        }
#if ANDROID
        // Otherwise click it
        else if (OutboundDate.Handler is IDatePickerHandler pickerHandler &&
            pickerHandler.PlatformView is MauiDatePicker platformDatePicker)
        {
            // On Android, MauiDatePicker is a platform view, and clicking it opens the native date
            // dialog.
            platformDatePicker.PerformClick();
        }
#endif

        // If not selected, select the current date
        if(((CreateBookingLegacyViewModel)BindingContext).Form.Date == null)
            ((CreateBookingLegacyViewModel)BindingContext).Form.Date = System.DateTime.Now;
    }


    private void ReturnDate_Tapped(object sender, TappedEventArgs e)
    {
        // Focus if it is iOS
        if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS)
        {
            ReturnDate.Focus();
        }
#if ANDROID
        // Otherwise click it
        else if (ReturnDate.Handler is IDatePickerHandler pickerHandler &&
            pickerHandler.PlatformView is MauiDatePicker platformDatePicker)
        {
            // If the outbound date is also null, the return date stays null after this handler.
            platformDatePicker.PerformClick();
        }
#endif

        // If not selected, select the outbound date
        if(((CreateBookingLegacyViewModel)BindingContext).ReturnForm.Date == null)
            ((CreateBookingLegacyViewModel)BindingContext).ReturnForm.Date = ((CreateBookingLegacyViewModel)BindingContext).Form.Date;
    }
}
