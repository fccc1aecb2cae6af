/*
 * Collects a line search in Form: service, origin, destination and passengers. When IsReturn is
 * set, it copies that search into ReturnForm and validates both forms. It then asks the booking
 * service for booking times and opens the outbound departures page. Service and stop choices come
 * from search popups through PickAsync, and picking a different service clears the chosen stops.
 * OnAppearing loads the booking config, which decides whether the passenger count can be changed.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MibeNo;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using PelriTia.Views._Controls;

namespace PelriTia.Views.Bookings;

/// <summary>
/// First step of a line/stop booking: a bookable service, the stops on it, a date and, for a
/// return, the date of the way back along the same stops.
/// </summary>
public partial class CreateBookingLegacyViewModel : BaseCreateBookingViewModel
{
	/// <summary>
	/// Each form carries its direction from construction, so the two never swap roles; ReturnForm
	/// only ever receives values copied from Form.
	/// </summary>
	[ObservableProperty]
	LegacyBookingFormViewModel form = new(Direction.Outbound);

	[ObservableProperty]
	LegacyBookingFormViewModel returnForm = new(Direction.Inbound);

	[ObservableProperty]
	bool isReturn;

	[ObservableProperty]
	bool allowMultiplePassengers;

	public IAsyncRelayCommand OpenPopupServiceCommand { get; }
	public IAsyncRelayCommand OpenPopupOriginCommand { get; }
	public IAsyncRelayCommand OpenPopupDestinationCommand { get; }
	public IAsyncRelayCommand SwitchCommand { get; }
	public IAsyncRelayCommand<bool> SetIsReturnCommand { get; }

	public CreateBookingLegacyViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
	{
		OpenPopupServiceCommand = new AsyncRelayCommand(OpenPopupServiceCommandAsync);
		OpenPopupOriginCommand = new AsyncRelayCommand(OpenPopupOriginCommandAsync);
		OpenPopupDestinationCommand = new AsyncRelayCommand(OpenPopupDestinationCommandAsync);
		SwitchCommand = new AsyncRelayCommand(SwitchCommandAsync);
		SetIsReturnCommand = new AsyncRelayCommand<bool>(async x => IsReturn = x);
	}

	/// <summary>
	/// The stops of the chosen service, in running order and each once.
	/// </summary>
	List<StopItem> Stops => (Form.Service?.Value as ServiceItem)?.Journeys.SelectMany(j => j.Items).Select(i => i.Stop).DistinctBy(s => s.Id).ToList() ?? [];

	/// <summary>
	/// Returns the popup's Result; each caller treats null as no choice and leaves the form as it
	/// was.
	/// </summary>
	async Task<PickerSearchModel?> PickAsync(string placeHolder, IEnumerable<PickerSearchModel> items)
	{
		return (await popupService.ShowPopupAsync<PickerPopupViewModel, PickerSearchModel>(Shell.Current, IStyleService.DefaultPopupOptions, new Dictionary<string, object>
		{
			{ "PlaceHolder", placeHolder },
			{ "Items", items.ToList() }
		})).Result;
	}

	/// <summary>
	/// The search string joins name and locality, so typing either finds the stop; Id carries the
	/// stop's Id, which the destination filter compares against the origin.
	/// </summary>
	static PickerSearchModel StopModel(StopItem x) => new() { DisplayName = x.Name, Description = x.LocalityIndicatorOrBearing, Id = x.Id, Value = x, SearchString = $"{x.Name} {x.Locality}" };

	async Task OpenPopupServiceCommandAsync()
	{
		// Only services that take bookings are offered.
		var services = dataManagementService.QueryServices?.GetServices().Where(x => x.BookingOptions != null) ?? [];
		var result = await PickAsync(AppResources.SelectServiceTitle, services.Select(x => new PickerSearchModel
		{
			DisplayName = x.LineName, Description = x.Description, Id = x.Id.ToString(), Value = x, SearchString = $"{x.LineName} {x.Description}"
		}));
		// Picking the same service again (same Id) keeps the chosen origin and destination.
		if (result != null && result.Id != Form.Service?.Id)
		{
			// Stops of another service no longer apply.
			Form.Service = result;
			Form.Origin = null;
			Form.Destination = null;
		}
	}

	async Task OpenPopupOriginCommandAsync()
	{
		var result = await PickAsync("Travelling from", Stops.Select(StopModel));
		if (result != null)
			Form.Origin = result;
	}

	/// <summary>
	/// For a journey running A, B, C, D with origin B, SkipWhile stops at B and Skip(1) drops it,
	/// giving C and D; a journey that never passes B adds nothing. With no origin, every stop of
	/// the service is offered.
	/// </summary>
	async Task OpenPopupDestinationCommandAsync()
	{
		// Only stops that some journey of the service reaches after the origin.
		var stops = Form.Origin == null ? Stops : (Form.Service.Value as ServiceItem).Journeys
			.SelectMany(j => j.Items.SkipWhile(i => i.Stop.Id != Form.Origin.Id).Skip(1))
			.Select(i => i.Stop).DistinctBy(s => s.Id).ToList();
		var result = await PickAsync("Travelling to", stops.Select(StopModel));
		if (result != null)
			Form.Destination = result;
	}

	/// <summary>
	/// The tuple reads both values before assigning either, so the swap needs no temporary.
	/// </summary>
	async Task SwitchCommandAsync() => (Form.Origin, Form.Destination) = (Form.Destination, Form.Origin);

	internal override async Task ProceedCommandAsync()
	{
		try
		{
			// A second tap while a search runs returns at once; finally clears IsBusy after
			// success, failure or early return alike.
			if (IsBusy)
				return;

			IsBusy = true;

			// A failed check throws before any service call and ends up in
			// HandleValidationException.
			Form.ValidateOrThrow();
			if (IsReturn)
			{
				// The way back runs the same route; the search reverses its stops.
				ReturnForm.Service = Form.Service;
				ReturnForm.Origin = Form.Origin;
				ReturnForm.Destination = Form.Destination;
				ReturnForm.Passengers = Form.Passengers;
				ReturnForm.ValidateOrThrow();
			}

			// Drops the bookings built from an earlier search.
			await bookingService.ClearResultsAsync();
			// The return form goes along only for a return trip; a single trip passes null.
			await bookingService.GetBookingTimesForLineIdAsync(Form, IsReturn ? ReturnForm : null);

			await navigationService.GoToAsync("Bookings_CreateLegacyBooking_Departures", new Dictionary<string, object>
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
		await bookingService.GetAndSetConfig();
		// Without a loaded config, only a single passenger is allowed.
		AllowMultiplePassengers = bookingService.Config?.AllowMultiplePassengers ?? false;
	}

	internal override Task OnDisappearing() => Task.CompletedTask;
}
