namespace PelriTia.Views.FareCalculator;

using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

public partial class FareCalculatorPage : ContentPage
{
    public FareCalculatorPage(FareCalculatorViewModel vm)
    {
        this.InitializeComponent();
        // Both tap handlers cast BindingContext back to FareCalculatorViewModel, so it must stay
        // that type.
        this.BindingContext = vm;
    }

    // 出発日付を開く処理 => デバイスごとに異なる
    private void OutboundDate_Tapped(object sender, TappedEventArgs e)
    {
        // iOS
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            this.OutboundDate.Focus();
        }

        // ANDROID
        else
        {
#if ANDROID
            // Any platform other than iOS reaches this branch. If the handler or native view is
            // not a MauiDatePicker, no dialog opens, but the empty-date default below still runs.
            if (this.OutboundDate.Handler is IDatePickerHandler platformPicker
                && platformPicker.PlatformView is MauiDatePicker mauiDatePicker)
            {
                mauiDatePicker.PerformClick();
            }
#endif
        }

        // 値がnullだったら本日を入れる
        if (!((FareCalculatorViewModel)this.BindingContext).Form.OutboundDate.HasValue)
        {
            ((FareCalculatorViewModel)this.BindingContext).Form.OutboundDate = DateTime.Now;
        }
    }

    // 帰着日付を開く処理 => デバイスごとに異なる
    private void ReturnDate_Tapped(object sender, TappedEventArgs e)
    {
        // iOS
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            this.ReturnDate.Focus();
        }

        // ANDROID
        else
        {
#if ANDROID
            if (this.ReturnDate.Handler is IDatePickerHandler platformPicker
                && platformPicker.PlatformView is MauiDatePicker mauiDatePicker)
            {
                // The empty return date is filled only after the dialog opens. It copies
                // OutboundDate, which is still null if the outbound picker was never tapped.
                mauiDatePicker.PerformClick();
            }
#endif
        }

        // 値がnullの場合はOutboundDateを入れる
        if (!((FareCalculatorViewModel)this.BindingContext).Form.ReturnDate.HasValue)
        {
            ((FareCalculatorViewModel)this.BindingContext).Form.ReturnDate =
                ((FareCalculatorViewModel)this.BindingContext).Form.OutboundDate;
        }
    }
}
