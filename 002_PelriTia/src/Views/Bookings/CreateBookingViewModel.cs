using System.ComponentModel.DataAnnotations;
using Microsoft.Maui.Controls;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.Services;

namespace PelriTia.Views.Bookings;

/// <summary>
/// First step of a booking: zones, passengers and dates, or a pre-paid reference to redeem.
/// </summary>
public class CreateBookingViewModel(IServiceProvider serviceProvider, IBookingService _bookingService) : BaseFareChartFormViewModel(serviceProvider, _bookingService), IQueryAttributable
{
	IBookingService bookingService = _bookingService;
	bool openOriginPopup, shown;

	public void ApplyQueryAttributes(IDictionary<string, object> query)
	{
		if (query.TryGetValue("redeem", out var redeem))
			Form.IsRedeem = (bool)redeem;

		// Home's "Where to?" opens the page with the origin picker showing, once the page has
		// appeared and the zones are loaded. The key is taken out of the query, so the shell
		// doesn't apply it again when the picker closes.
		openOriginPopup = query.TryGetValue("open", out var open) && (string)open == "OriginPopup";
		query.Remove("open");
		// The shell shows this page again without its Appearing when it left the page's section
		// for another item, so a page still shown opens the picker here.
		if (shown && openOriginPopup)
		{
			openOriginPopup = false;
			OpenPopupOriginZoneCommand.Execute(null);
		}
	}

	internal override async Task ProceedCommandAsync()
	{
		try
		{
			if (IsBusy)
				return;

			IsBusy = true;

			Form.ValidateOrThrow();

			// Fills SearchResults and SubmittedForm, which the departures page reads.
			await bookingService.QueryTripsAsync(Form);

			await navigationService.GoToAsync("Bookings_CreateBooking_Departures", new Dictionary<string, object>
			{
				{ "Direction", DirectionEnum.Outbound }
			}, true);
		}
		catch (ValidationException ex)
		{
			await HandleValidationException(ex);
		}
		catch (Exception ex)
		{
			await HandleException(ex, "", ErrorResources.Error, false);
		}
		finally
		{
			IsBusy = false;
		}
	}

	internal override async Task OnAppearing()
	{
		shown = true;
		await GetFareZones();
		await GetPassengerOptions();
		if (openOriginPopup)
		{
			openOriginPopup = false;
			OpenPopupOriginZoneCommand.Execute(null);
		}
	}

	internal override async Task OnDisappearing()
	{
		shown = false;
		await base.OnDisappearing();
	}
}
