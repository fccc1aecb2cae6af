/*
 * Ties the ticket page to its surroundings: the constructor gets the notification service from the
 * shared container and binds the view model. Each time the page appears, it subscribes to
 * RefreshViewEvent messages and sizes the gauge from the main display. When the page disappears,
 * it unsubscribes, so the handler is attached only while the page is visible.
 */
using PelriTia.Extensions;
using PelriTia.Models;
using PelriTia.Services;

using System.ComponentModel;

namespace PelriTia.Views.Tickets;

public partial class MTicketPage : ContentPage
{
    INotificationService notificationService;
  MTicketViewModel vm;

  double h;

  INotificationService GetNotificationService ()
  {
    INotificationService notificationService;

    notificationService = Extensions
      .Container
      .GetRequiredService<INotificationService> ();

    return notificationService;
  }

  public MTicketPage ( MTicketViewModel vm )
  {
    notificationService = GetNotificationService ();

    this.vm = vm;

    BindingContext = vm;

    InitializeComponent ();
  }

  void SetRefreshViewEvent ()
  {
    eventBus
      .Subscribe<RefreshViewEvent> (OnRefreshView);
  }

  void ResetRefreshViewEvent ()
  {
    eventBus
      .Unsubscribe<RefreshViewEvent> (OnRefreshView);
  }

  /// <summary>
  /// Undoes the subscription made in OnAppearing, keeping every subscribe paired with one
  /// unsubscribe across repeated appearances.
  /// </summary>
  protected override void OnDisappearing ()
  {
    ResetRefreshViewEvent ();
    ResetGetPrimaryScreenRefreshRate ();
  }

  protected override void OnAppearing ()
  {
    SetRefreshViewEvent ();
    SetGetPrimaryScreenRefreshRate ();
  }

  void OnRefreshView ( RefreshViewEvent refreshViewEvent )
  {
    switch ( refreshViewEvent )
    {
      case RefreshViewEvent.RefreshStart:
        break;

      case RefreshViewEvent.SetAnimateFare:
        break;

      case RefreshViewEvent.SetTicketCountdown:
        break;

      case RefreshViewEvent.SetRefreshCountdown:
        break;

      default:
        break;
    }
  }

  void SetGetPrimaryScreenRefreshRate ()
  {
    var dm = DeviceDisplay.MainDisplayInfo;

    // Height stays in raw pixels, unlike the width below, which is divided by density.
    h = dm.Height;
    // The gauge is the display width in device-independent units less 50, e.g. a width of 1080 at density 3 gives a request of 310.
    sklGauge.WidthRequest = dm.Width / dm.Density - 50;
    return;
  }

  void ResetGetPrimaryScreenRefreshRate ()
  {
    return;
  }
}
