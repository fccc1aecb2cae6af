using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace PelriTia.Views.JourneyPlanner;

public partial class JourneyPlannerPage : ContentPage
{
  public JourneyPlannerViewModel ViewModel { get; }

  /// <summary>
  /// Page to let users plan their journey from A to B
  /// </summary>
  /// <param name="vm">ViewModel for the page</param>
  public JourneyPlannerPage(JourneyPlannerViewModel vm)
  {
    InitializeComponent();
    // ViewModel is assigned before it becomes the BindingContext, so bindings and code-behind
    // always share the same instance passed in by the caller.
    this.BindingContext = ViewModel = vm;
  }

  private void Date_Tapped(object sender, TappedEventArgs e)
  {
    if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
    {
      // On iOS, trigger the native picker dialog by focusing the DatePicker control.
      Date.Focus();
      return;
    }

#if ANDROID
    // For Android, the control needs to be triggered manually
    var handler = Date.Handler as IDatePickerHandler;
    // Handler is null until the control is attached to a platform view, and the pattern check also
    // guards against a different platform view type; a tap then does nothing instead of throwing.
    if (handler is not null
        && handler.PlatformView is MauiDatePicker nativePicker)
    {
      // Simulates a click on the native view so its own picker dialog opens.
      nativePicker.PerformClick();
    }
#endif
  }

  private void Time_Tapped(object sender, TappedEventArgs e)
  {
    if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
    {
      // On iOS, trigger the native picker dialog by focusing the TimePicker control.
      Time.Focus();
      return;
    }

#if ANDROID
    // For Android, the control needs to be triggered manually
    var handler = Time.Handler as ITimePickerHandler;
    // Same guard as the date picker: no handler or an unexpected view means the tap is ignored.
    if (handler is not null
        && handler.PlatformView is MauiTimePicker nativePicker)
    {
      nativePicker.PerformClick();
    }
#endif
  }
}
