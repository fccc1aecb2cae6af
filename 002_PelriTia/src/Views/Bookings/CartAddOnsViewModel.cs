/*
 * Backs a cart add-ons booking step: on navigation it fills two bindable lists with the cart's
 * guide-dog and SMS requirement fields, and on proceed it saves the booking session, then opens
 * the cart summary.
 */
using Microsoft.Maui.Controls;

using CommunityToolkit.Mvvm.ComponentModel;

using PelriTia.Services;
using PelriTia.Models;

namespace PelriTia.Views.Bookings;
public partial class CartAddOnsViewModel(IServiceProvider serviceProvider) : BaseCreateBookingViewModel(serviceProvider), IQueryAttributable
{
    [ObservableProperty]
    List<RequirementItemSettingModel> guideDog;

    [ObservableProperty]
    List<RequirementItemSettingModel> sms;

    internal async override Task ProceedCommandAsync()
    {
        try
        {
            // If saving throws, navigation is skipped and the error is shown instead.
            await bookingService.BookingSessionUpdateAsync();

            await navigationService.GoToAsync("Bookings_CreateBooking_CartSummary", true);
        }
        catch (Exception ex)
        {
            HandleException(ex, "", PelriTia.Resources.StringResources.ErrorResources.Error, false);
        }
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Without a cart both lists keep their previous values, null at first.
        if (bookingService.Cart != null)
        {
            // No matching fields gives an empty list, not null.
            GuideDog = [.. bookingService.Cart.Fields.Where(x => x.Name == RequirementEnum.GuideDog)];
            Sms = [.. bookingService.Cart.Fields.Where(x => x.Name == RequirementEnum.SMS)];
        }
    }

    internal override async Task OnAppearing() => await Task.CompletedTask;

    internal override Task OnDisappearing() => Task.CompletedTask;
}
