/*
 * Picks the legacy booking for the Direction it is given, loads the choosable tickets when the
 * page appears and marks which of them that booking already holds. Each add or remove command
 * edits CurrentItem's PurchasingTickets or MyTickets list, updates the shown mark (CountInCart or
 * IsInCart) and recounts the passengers. Proceeding is only possible once every passenger has a
 * ticket. It then goes to this same page for the return booking or on to confirmation. The
 * bookings themselves live in bookingService.LegacyBookings, which the page reads by index.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Models;
using PelriTia.Models.BookingLegacy;
using MyTicketViewModel = PelriTia.Models.BookingLegacy.MyTicketViewModel;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using PelriTia.Views.Messaging;

namespace PelriTia.Views.Bookings;

/// <summary>
/// Covers the passengers of one legacy booking (outbound, then return) with tickets the user holds
/// or tickets to buy.
/// </summary>
public partial class ChooseTicketsLegacyViewModel : BaseCreateBookingViewModel, IQueryAttributable
{
	/// <summary>
	/// Loaded in OnAppearing; its fares and the user's tickets are marked against CurrentItem
	/// before it is set.
	/// </summary>
	[ObservableProperty]
	BookingTicketResponseModel tickets;

	/// <summary>
	/// The entry of bookingService.LegacyBookings being filled: index 0 for outbound, 1 for return.
	/// </summary>
	[ObservableProperty]
	BookingInputModel currentItem;

	[ObservableProperty]
	bool isReturn;

	[ObservableProperty]
	bool showTickets = true;

	[ObservableProperty]
	bool showMyTickets = true;

	public IAsyncRelayCommand ToggleTicketsCommand { get; }
	public IAsyncRelayCommand ToggleMyTicketsCommand { get; }
	public IAsyncRelayCommand<string> ShowTermsCommand { get; }
	public IAsyncRelayCommand<FareViewModel> AddTicketCommand { get; }
	public IAsyncRelayCommand<FareViewModel> RemoveTicketCommand { get; }
	public IAsyncRelayCommand<MyTicketViewModel> AddMyTicketCommand { get; }
	public IAsyncRelayCommand<MyTicketViewModel> RemoveMyTicketCommand { get; }

	public ChooseTicketsLegacyViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
	{
		// These only flip the visibility of the ticket sections, so they finish at once.
		ToggleTicketsCommand = new AsyncRelayCommand(async () => ShowTickets = !ShowTickets);
		ToggleMyTicketsCommand = new AsyncRelayCommand(async () => ShowMyTickets = !ShowMyTickets);
		ShowTermsCommand = new AsyncRelayCommand<string>(ShowTermsCommandAsync);
		AddTicketCommand = new AsyncRelayCommand<FareViewModel>(AddTicketCommandAsync);
		RemoveTicketCommand = new AsyncRelayCommand<FareViewModel>(RemoveTicketCommandAsync);
		AddMyTicketCommand = new AsyncRelayCommand<MyTicketViewModel>(AddMyTicketCommandAsync);
		RemoveMyTicketCommand = new AsyncRelayCommand<MyTicketViewModel>(RemoveMyTicketCommandAsync);
	}

	public void ApplyQueryAttributes(IDictionary<string, object> query)
	{
		if (query.TryGetValue("Direction", out var direction))
		{
			// Inbound gives IsReturn true and index 1; any other direction gives index 0.
			IsReturn = (DirectionEnum)direction == DirectionEnum.Inbound;
			// The outbound booking comes first, the return one second.
			CurrentItem = bookingService.LegacyBookings[IsReturn ? 1 : 0];
			// Recounted after every change to the tickets, so the passenger figures match the
			// lists.
			CurrentItem.SetPassengerCounts();
		}
	}

	internal override async Task OnAppearing()
	{
		try
		{
			IsBusy = true;
			// The request carries every legacy booking, not only the one being filled.
			var tickets = await bookingService.GetBookingTicketsAsync(new BookingsInputModel(bookingService.LegacyBookings.ToArray()));
			// Marks what this booking already holds, e.g. when coming back to the page.
			foreach (var fare in tickets.Tickets.SelectMany(x => x.Fares))
				fare.CountInCart = CurrentItem.PurchasingTickets.Count(x => x.Fare.Id == fare.Id);
			// A held ticket is matched by UniqueCode, because the list is fetched anew on each
			// appearance.
			foreach (var ticket in tickets.MyTickets)
				ticket.IsInCart = CurrentItem.MyTickets.Any(x => x.UniqueCode == ticket.UniqueCode);
			// Assigned last, so the view first sees the tickets with their marks already set.
			Tickets = tickets;
		}
		catch (Exception ex)
		{
			// A failed load leaves the tickets from the last load in place.
			await HandleException(ex, "", ErrorResources.Error, false);
		}
		finally
		{
			IsBusy = false;
		}
	}

	internal override Task OnDisappearing() => Task.CompletedTask;

	async Task AddTicketCommandAsync(FareViewModel fare)
	{
		// The fare must be one of the loaded tickets' fares; First throws when no ticket contains
		// it.
		var ticket = Tickets.Tickets.First(x => x.Fares.Contains(fare));
		// Each tap appends one entry. Adding the same fare twice gives two entries and a
		// CountInCart of 2.
		CurrentItem.PurchasingTickets.Add(new TicketFareGroup(ticket, fare));
		fare.CountInCart++;
		CurrentItem.SetPassengerCounts();
	}

	async Task RemoveTicketCommandAsync(FareViewModel fare)
	{
		// The latest entry for that fare is removed. With none, nothing changes, so CountInCart
		// can't drop below what the list holds.
		var group = CurrentItem.PurchasingTickets.LastOrDefault(x => x.Fare.Id == fare.Id);
		if (group == null)
			return;
		CurrentItem.PurchasingTickets.Remove(group);
		fare.CountInCart--;
		CurrentItem.SetPassengerCounts();
	}

	async Task AddMyTicketCommandAsync(MyTicketViewModel ticket)
	{
		CurrentItem.MyTickets.Add(ticket);
		ticket.IsInCart = true;
		CurrentItem.SetPassengerCounts();
	}

	async Task RemoveMyTicketCommandAsync(MyTicketViewModel ticket)
	{
		// Matched by UniqueCode rather than by reference: the list may hold the object from an
		// earlier load.
		var held = CurrentItem.MyTickets.FirstOrDefault(x => x.UniqueCode == ticket.UniqueCode);
		if (held == null)
			return;
		CurrentItem.MyTickets.Remove(held);
		ticket.IsInCart = false;
		CurrentItem.SetPassengerCounts();
	}

	async Task ShowTermsCommandAsync(string terms)
	{
		// Shows the ticket's terms text in a popup under the terms and conditions title.
		await popupService.ShowPopupAsync<GenericMessagingViewModel>(Shell.Current, IStyleService.DefaultPopupOptions, new Dictionary<string, object>
		{
			[nameof(GenericMessagingViewModel.Title)] = AppResources.TermsAndConditions,
			[nameof(GenericMessagingViewModel.Message)] = terms
		});
	}

	internal override async Task ProceedCommandAsync()
	{
		// Does nothing while any passenger is still without a ticket.
		if (!CurrentItem.AllPassengersHaveTicket())
			return;

		// The return booking gets its own tickets after the outbound one.
		if (!IsReturn && bookingService.LegacyBookings.Count > 1)
		{
			// The same route is opened again; Inbound makes ApplyQueryAttributes pick the second
			// booking.
			await navigationService.GoToAsync("Bookings_CreateLegacyBooking_ChooseTickets", new Dictionary<string, object>
			{
				{ "Direction", DirectionEnum.Inbound }
			}, true);
		}
		else
		{
			await navigationService.GoToAsync("Bookings_CreateLegacyBooking_ConfirmBooking", true);
		}
	}
}
