using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using PelriTia.Models;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.Bookings;

/// <summary>
/// The fields of each leg of one direction of the session's booking; outbound first, then
/// inbound, then the passengers.
/// </summary>
public partial class CartTripAddOnsViewModel(IServiceProvider serviceProvider) : BaseCreateBookingViewModel(serviceProvider), IQueryAttributable
{
	[ObservableProperty]
	DirectionEnum direction;

	[ObservableProperty]
	List<RequirementItemSettingModel> fields;

	public void ApplyQueryAttributes(IDictionary<string, object> query)
	{
		if (query.TryGetValue("Direction", out var direction))
		{
			Direction = (DirectionEnum)direction;
			// Only the inbound page reads the inbound legs; the outbound one always exists.
			var legs = Direction == DirectionEnum.Inbound ? bookingService.Cart.Booking.Inbound.Legs : bookingService.Cart.Booking.Outbound.Legs;
			Fields = legs.SelectMany(x => x.Fields).ToList();
		}
	}

	internal override async Task ProceedCommandAsync()
	{
		try
		{
			Fields.ForEach(field => field.Options.ForEach(x => x.Fields?.ForEach(f => f.ValidateOrThrow())));
			await bookingService.BookingSessionUpdateAsync();

			if (Direction == DirectionEnum.Outbound && bookingService.Cart.Booking.Inbound != null)
			{
				// The shell doesn't go to the route it is on, so this page takes the inbound legs,
				// drawn anew (views kept from the outbound's would keep their ticks).
				Fields = null;
				ApplyQueryAttributes(new Dictionary<string, object>
				{
					{ "Direction", DirectionEnum.Inbound }
				});
			}
			else
			{
				await navigationService.GoToAsync("Bookings_CreateBooking_CartPassengers", true);
			}
		}
		catch (ValidationException e)
		{
			await HandleValidationException(e);
		}
		catch (Exception e)
		{
			await HandleException(e, "", ErrorResources.Error, false);
		}
	}

	internal override Task OnAppearing() => Task.CompletedTask;

	internal override Task OnDisappearing() => Task.CompletedTask;
}
