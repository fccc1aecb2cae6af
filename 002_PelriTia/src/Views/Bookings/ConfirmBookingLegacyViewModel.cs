/*
 * Confirms the legacy bookings held by the booking service: the page reads the ticket flags, and
 * proceeding requires a signed-in user with a complete profile, creates the booking times, then
 * opens checkout or the bookings list.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using PelriTia.Models.BookingLegacy;
using static PelriTia.Models.WeakReferenceMessages;
using PelriTia.Resources.StringResources;
using PelriTia.Services;

namespace PelriTia.Views.Bookings;

public partial class ConfirmBookingLegacyViewModel : BaseCreateBookingViewModel
{
	[ObservableProperty]
	List<BookingInputModel> bookings = new();

	/// <summary>
	/// True if any booking has tickets being purchased or tickets already owned.
	/// </summary>
	public bool HasTickets => Bookings.Select(x => x.PurchasingTickets).Where(x => x.Count() > 0).Any() ||
							  Bookings.Select(x => x.MyTickets).Where(x => x.Count() > 0).Any();

	public bool HasTicketsToPurchase => Bookings.Select(x => x.PurchasingTickets).Where(x => x.Count() > 0).Any();

	/// <summary>
	/// True when no ticket being purchased has a fare total above zero, including when there are
	/// none.
	/// </summary>
	public bool PurchaseTicketsAreFree => !Bookings.SelectMany(x => x.PurchasingTickets).Where(fg => fg.Fare.Price.Total > 0).Any();

	public ConfirmBookingLegacyViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
        => this.Bookings = bookingService.LegacyBookings;

    internal override async Task ProceedCommandAsync()
    {
		// Blocks a second run while one is in progress; the finally block clears the flag.
		if (IsBusy)
			return;

		IsBusy = true;

		try
		{
			await authenticationService.EnsureIsAuthenticatedAsync();
			// Comparing to false means a null user skips this check.
			if (authenticationService.User?.HasBasicInfo(hasImage: !ConfigurationService.OPTION_DISABLE_PROFILE_IMAGE) == false)
			{
				var popupResult = await popupService.ShowPopupAsync<Account.EnsureProfileViewModel, bool?>(Shell.Current, IStyleService.DefaultPopupOptions);
				// A dismissed popup gives null, which counts as a refusal.
				if (!(popupResult.Result ?? false))
				{
					await DisplayErrorMessage(ErrorResources.ProfileNotCompleteTitle, ErrorResources.ProfileNotComplete);
					return;
				}
			}

			await bookingService.CreateBookingTimesAsync(new(this.Bookings.ToArray()));

            if(HasTicketsToPurchase)
			{
				// Set before navigating so the page reached after payment is known.
				navigationService.RedirectRouteAfterPaying = "///Bookings_MyBookings";
				await navigationService.GoToAsync("Checkout", animate: true);
            }
            else
            {
				// With nothing to pay for, subscribers are told to drop their cached tickets and
				// bookings.
				WeakReferenceMessenger.Default.Send<ClearMyTicketsAndBookingsCache>();
				await navigationService.GoToAsync($"///Bookings_MyBookings", true);
			}
		
        }
		catch (Exception e)
        {
            await HandleException(e, ErrorResources.BookingNotConfirmed, ErrorResources.BookingNotConfirmedTitle, false);
        }
		finally { IsBusy = false; }
    }

	/// <summary>
	/// Nothing to load or release when the page appears or disappears.
	/// </summary>
	internal override Task OnAppearing() => Task.CompletedTask;
	internal override Task OnDisappearing() => Task.CompletedTask;
}
