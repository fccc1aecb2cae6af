/*
 * Abstract view model for a fare chart query form. It loads fare zones and passenger options from
 * the fare chart service into the shared QueryTimesFormViewModel, opens picker popups for origin,
 * destination and passengers, and writes each picked value back to the form. The zone list is
 * fetched again before each zone popup opens, and destination choices are narrowed to the chosen
 * origin's AssociatedZones. Subclasses supply ProceedCommandAsync, which both QueryTripsCommand
 * and ProceedCommand run.
 */
using CommunityToolkit.Mvvm.Input;
using PelriTia.Models;
using PelriTia.Services;
using PelriTia.Views._Controls;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace PelriTia.Views;

public abstract partial class BaseFareChartFormViewModel : BaseViewModel
{
	/// <summary>
	/// Cached zone list, replaced on each successful GetFareZones call and read by both zone popups
	/// and the origin-change check.
	/// </summary>
	List<FareZone> Zones = [];
	private IFareChartService fareChartService;

	public IAsyncRelayCommand OpenPopupOriginZoneCommand { get; }
	public IAsyncRelayCommand OpenPopupDestinationZoneCommand { get; }
	public IAsyncRelayCommand OpenPopupPassengersCommand { get; }
	public IAsyncRelayCommand QueryTripsCommand { get; }
	public IAsyncRelayCommand SetIsReturnCommand { get; }
	public IAsyncRelayCommand SwitchCommand { get; }
	public IAsyncRelayCommand ProceedCommand { get; }

	[CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
	QueryTimesFormViewModel form = new QueryTimesFormViewModel();

	public BaseFareChartFormViewModel(IServiceProvider serviceProvider, IFareChartService _fareChartService)
		: base(serviceProvider)
	{
		OpenPopupOriginZoneCommand = new AsyncRelayCommand(OpenPopupOriginZoneCommandAsync);
		OpenPopupDestinationZoneCommand = new AsyncRelayCommand(OpenPopupDestinationZoneCommandAsync);
		OpenPopupPassengersCommand = new AsyncRelayCommand(OpenPopupPassengersCommandAsync);
		// QueryTripsCommand and ProceedCommand run the same subclass-provided method.
		QueryTripsCommand = new AsyncRelayCommand(ProceedCommandAsync);
		// Typed command, so the bound command parameter becomes the IsReturn value.
		SetIsReturnCommand = new AsyncRelayCommand<bool>(SetIsReturnCommandAsync);
		SwitchCommand = new AsyncRelayCommand(SwitchCommandAsync);
		ProceedCommand = new AsyncRelayCommand(ProceedCommandAsync);
		fareChartService = _fareChartService;
	}

	internal abstract Task ProceedCommandAsync();

	/// <summary>
	/// On failure the error goes through HandleException and Zones keeps its previous contents, so
	/// the popup shows the last loaded list, or an empty one.
	/// </summary>
	internal async Task GetFareZones()
	{
		try
		{
			var response = await fareChartService.GetFareZonesAsync();
			Zones = response.Objects;
			Form.AllZones = Zones;
		}
		catch (Exception ex)
		{
			HandleException(ex, "", Resources.StringResources.ErrorResources.Error, false);
		}
	}

	internal async Task GetPassengerOptions()
	{
		try
		{
			// Fetches only when the form has no passengers yet, so counts set earlier survive
			// reopening the popup.
			if (Form.Passengers == null || !Form.Passengers.Any())
			{

				var result = await fareChartService.GetPassengerOptionsAsync();
				Form.Passengers = result.Objects.Select(x => PassengerTypeEditViewModel.Convert(x)).ToList();
				// With a single passenger type, its count is preset to 1.
				if (result.Objects.Count == 1)
				{
					foreach (var item in Form.Passengers)
					{
						item.Count = 1;
					}

					// Reassigns a fresh list so the Passengers setter runs again after the item
					// counts changed.
					Form.Passengers = Form.Passengers.ToList();
				}
			}
		}
		catch (Exception ex)
		{
			HandleException(ex, "", Resources.StringResources.ErrorResources.Error, false);
		}
	}

	/// <summary>
	/// Swaps origin and destination without checking that the new destination is associated with
	/// the new origin.
	/// </summary>
	internal async Task SwitchCommandAsync()
	{
		var originalOrigin = Form.OriginZone;
		Form.OriginZone = Form.DestinationZone;
		Form.DestinationZone = originalOrigin;
	}

	internal async Task SetIsReturnCommandAsync(bool arg)
	{
		Form.IsReturn = arg;
	}

	internal async Task OpenPopupPassengersCommandAsync()
	{
		await GetPassengerOptions();

		List<PassengerTypeEditViewModel>? result = (await popupService.ShowPopupAsync<BookingPassengersPopupViewModel, List<PassengerTypeEditViewModel>>(Shell.Current, IStyleService.DefaultPopupOptions, new Dictionary<string, object>
		{
			{"Items", Form.Passengers}
		})).Result;

		// A null result leaves the current passengers unchanged.
		if (result != null)
		{
			Form.Passengers = result.ToList();
		}
	}

	internal async Task OpenPopupOriginZoneCommandAsync()
	{
		await GetFareZones();
		PickerSearchModel? result = (await popupService.ShowPopupAsync<PickerPopupViewModel, PickerSearchModel>(Shell.Current, IStyleService.DefaultPopupOptions, new Dictionary<string, object>
		{
			{"PlaceHolder", $"Travelling from" },
			{
				"Items",
				Zones?.Select(x=> new PickerSearchModel { DisplayName = x.Name, Id =x.Id, Value = x.Id, SearchString = x.Name, Group = x.IsPriority ? "Popular" : "" }).ToList()
			}
		})).Result;

		if (result != null)
		{
			Form.OriginZone = result;
			// After a new origin is chosen, an existing destination is cleared unless it is among
			// that origin's AssociatedZones.
			if (Form.DestinationZone != null)
			{
				var additionalZones = Zones.First(x => x.Id == Form.OriginZone.Id)?.AssociatedZones ?? new List<FareZone>();
				if (!additionalZones.Any(x => x.Id == Form.DestinationZone.Id))
				{
					Form.DestinationZone = null;
				}
			}
		}
	}

	internal async Task OpenPopupDestinationZoneCommandAsync()
	{
		await GetFareZones();

		// With no origin chosen, every zone is offered; otherwise only the origin's associated
		// zones are offered.
		var additionalZones = Form?.OriginZone == null ? Zones :
			Zones?.First(x => x.Id == Form.OriginZone.Id)?.AssociatedZones;

		PickerSearchModel? result = (await popupService.ShowPopupAsync<PickerPopupViewModel, PickerSearchModel>(Shell.Current, IStyleService.DefaultPopupOptions, new Dictionary<string, object>
		{
			{"PlaceHolder", $"Travelling to" },
			{
				"Items",
				additionalZones?.Select(x=> new PickerSearchModel { DisplayName = x.Name, Id =x.Id, Value = x.Id, SearchString = x.Name, Group = x.IsPriority ? "Popular" : "" }).ToList()
			}
		})).Result;

		if (result != null)
		{
			Form.DestinationZone = result;
		}
	}

	/// <summary>
	/// Appearing and disappearing need no work in this base class.
	/// </summary>
	internal override async Task OnAppearing()
	{
		await Task.CompletedTask;
	}

	internal override async Task OnDisappearing()
	{
		await Task.CompletedTask;
	}
}
