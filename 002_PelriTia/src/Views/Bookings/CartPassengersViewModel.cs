/*
 * Shows the cart's passenger requirement fields, validates them when the user proceeds, saves the
 * booking session and then opens either the add-ons page or the summary page, using the shared
 * booking service cart for both the list and the routing choice.
 */
using System.ComponentModel.DataAnnotations;

using CommunityToolkit.Mvvm.ComponentModel;
using PelriTia.Models;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.Bookings;

public partial class CartPassengersViewModel(IServiceProvider serviceProvider) : BaseCreateBookingViewModel(serviceProvider), IQueryAttributable
{
    [ObservableProperty]
    private List<RequirementItemSettingModel> passengers;

    internal override async Task ProceedCommandAsync()
    {
        try
        {
            // The first field that fails validation throws a ValidationException, so the session
            // is not saved and no navigation happens.
            Passengers.ForEach(fieldGroup => fieldGroup.Options.ForEach(x => x.Fields.ForEach(f => f.ValidateOrThrow())));
            await bookingService.BookingSessionUpdateAsync();
            // The add-ons page is shown only when the cart holds a guide dog or SMS requirement;
            // otherwise the flow goes straight to the summary.
            if (bookingService.Cart.Fields.Where(x => x.Name == RequirementEnum.GuideDog || x.Name == RequirementEnum.SMS).Count() <= 0)
            {
                await navigationService.GoToAsync("Bookings_CreateBooking_CartSummary", true);
            }
            else
            {
                await navigationService.GoToAsync("Bookings_CreateBooking_CartAddOns", true);
            }
        }
        catch (ValidationException e)
        {
            // Validation failures are handled apart from other errors, which fall to the generic
            // error handler below.
            HandleValidationException(e);
        }
        catch (Exception e)
        {
            HandleException(e, "", ErrorResources.Error, false);
        }
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        
    }

    internal override async Task OnAppearing()
    {
        // This work is started but not awaited, so OnAppearing returns before Passengers is
        // filled.
        _ = Task.Run(() =>
        {
            if (bookingService.Cart != null)
            {
                // When Cart is null, Passengers keeps its previous value.
                Passengers = bookingService.Cart.Fields.Where(x => x.Name == RequirementEnum.Passenger).ToList();
            }
        });
    }

    internal override Task OnDisappearing()
    {
        return Task.CompletedTask;
    }
}
