/*
 * Wraps a ServiceItem with the UI state and commands for one service line: favourite and
 * subscription flags, the service updates that apply to it, and navigation to its detail, updates
 * and timetable pages. The constructor resolves its services from the provider, copies the base
 * item's fields and builds a subscription record keyed by the ticket machine code. Callers push
 * outside state in through the three Update...Knowledge methods. The commands then read
 * IsSubscribed, IsFavourite and ServiceUpdates to choose what to do.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MibeNo;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using PelriTia;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using PelriTia.Views.Company;
using PelriTia.Views.Notifications;
using static PelriTia.Models.WeakReferenceMessages;

namespace PelriTia.Models;

[ObservableObject]
public partial class RichServiceItem : ServiceItem
{
	readonly INavigationService _navigationService;
	readonly IAuthenticationService _authenticationService;
	readonly IDataManagementService _dataManagementService;
	readonly IStyleService _styleService;
	readonly IFavouritesService _favouritesService;
	readonly ICache _memoryCache;

	/// <summary>
	/// Null until UpdateServiceUpdatesDataKnowledge runs; after that it holds a list, empty when
	/// nothing matches.
	/// </summary>
	public List<RssModelModel> ServiceUpdates { get; set; }

	// Observable properties
	[ObservableProperty]
	bool isFavourite;

	/// <summary>
	/// Nullable on purpose: null means the subscription state is unknown because the list passed in
	/// was null, which differs from a known false.
	/// </summary>
	[ObservableProperty]
	bool? isSubscribed;

	/// <summary>
	/// Set by SubscribeAsync and UnsubscribeAsync while their request runs; a call that finds it
	/// set returns without changing anything.
	/// </summary>
	bool IsBusy;

	readonly SubscriptionItem _subscriptionItem;

	// Commands
	public IAsyncRelayCommand ToggleSubscriptionCommand { get; }
	public IAsyncRelayCommand ToggleFavouriteCommand { get; }
	public IAsyncRelayCommand SelectedServiceCommand { get; }
	public IAsyncRelayCommand GoToServiceUpdatesCommand { get; }
	public IAsyncRelayCommand TimetableCommand { get; }

	public RichServiceItem(IServiceProvider serviceProvider, ServiceItem x) : base(x)
	{
		_navigationService = serviceProvider.GetRequiredService<INavigationService>();
		_authenticationService = serviceProvider.GetRequiredService<IAuthenticationService>();
		_dataManagementService = serviceProvider.GetRequiredService<IDataManagementService>();
		_styleService = serviceProvider.GetRequiredService<IStyleService>();
		_favouritesService = serviceProvider.GetRequiredService<IFavouritesService>();
		_memoryCache = serviceProvider.GetRequiredService<ICache>();

		BaseService = x.BaseService;
		Id = x.Id;
		LineName = x.LineName;
		LiveBusServiceId = x.LiveBusServiceId;
		LineId = x.LineId;
		OperatorCode = x.OperatorCode;
		Description = x.Description;
		Origin = x.Origin;
		Destination = x.Destination;
		OperatingPeriodStart = x.OperatingPeriodStart;
		OperatingPeriodEnd = x.OperatingPeriodEnd;
		Mode = x.Mode;
		TicketMachine = x.TicketMachine;
		OperationalDescription = x.OperationalDescription;
		LateMinutes = x.LateMinutes;
		LatenessEmail = x.LatenessEmail;
		TimetablePdf = x.TimetablePdf;
		BookingOptions = x.BookingOptions;

		Journeys = x.Journeys;

		// The ticket machine code is the key used for subscriptions and favourites, so
		// TicketMachine must be non-null when the item is built.
		_subscriptionItem = new(LineName, TicketMachine.Code, AppNotificationActionEnum.Service, true);

		ToggleSubscriptionCommand = new AsyncRelayCommand(ToggleSubscriptionCommandAsync);
		ToggleFavouriteCommand = new AsyncRelayCommand(ToggleFavouriteCommandAsync);
		SelectedServiceCommand = new AsyncRelayCommand(SelectedServiceCommandAsync);
		GoToServiceUpdatesCommand = new AsyncRelayCommand(GoToServiceUpdatesCommandAsync);
		TimetableCommand = new AsyncRelayCommand(TimetableCommandAsync);
	}

	async Task TimetableCommandAsync()
	{
		if (TimetablePdf is not null)
			await _navigationService.GoToUrl(TimetablePdf);
	}

	async Task GoToServiceUpdatesCommandAsync()
	{
		// Exactly one matching update opens that update directly; zero, several, or a null list
		// before any knowledge update go to the list page instead.
		if (ServiceUpdates?.Count == 1 && ServiceUpdates.FirstOrDefault() is { } item)
		{
			await _navigationService.GoToAsync("///Company_ServiceUpdates/Company_ServiceUpdates_Item", new Dictionary<string, object>
			{
				{ "Item", new ServiceUpdateModel(item) }
			});
		}
		else
		{
			await _navigationService.GoToAsync("///Company_ServiceUpdates");
		}
	}

	public Task UpdateSubscriptionKnowledge(List<SubscriptionItem>? subs)
	{
		// Example: subs null gives null; a list with no entry for this code gives false; an entry
		// whose IsSubscribed is true gives true.
		IsSubscribed = subs is null ? null : subs.FirstOrDefault(x => x.Key == TicketMachine.Code)?.IsSubscribed == true;
		return Task.CompletedTask;
	}

	public Task UpdateFavouritesKnowledge(List<string> favourites)
	{
		IsFavourite = favourites.Contains(TicketMachine.Code);
		return Task.CompletedTask;
	}

	public Task UpdateServiceUpdatesDataKnowledge(List<RssModelModel>? serviceUpdates)
	{
		// Keeps only updates whose affected services include a title equal to LineName; updates
		// with null AffectedServices are dropped, and a null input becomes an empty list.
		ServiceUpdates = serviceUpdates?.Where(su =>
			su.AffectedServices?.Any(aff => aff.Title == LineName) == true).ToList() ?? new List<RssModelModel>();

		return Task.CompletedTask;
	}

	async Task SelectedServiceCommandAsync() => await _navigationService.GoToAsync("Service", new Dictionary<string, object>() { { "TMC", TicketMachine } });

	/// <summary>
	/// Null counts as not subscribed, so toggling from an unknown state subscribes.
	/// </summary>
	async Task ToggleSubscriptionCommandAsync() => await (IsSubscribed == true ? UnsubscribeAsync() : SubscribeAsync());

	async Task UnsubscribeAsync()
	{
		try
		{
			if (IsBusy) return;
			IsBusy = true;

			// The flag flips before the service call so the UI changes at once; if the call
			// throws, the exception goes to the messenger and the flag keeps its new value.
			IsSubscribed = false;
			await _dataManagementService.UnSubscribeToGroupAsync(_subscriptionItem);
			await Snackbar.Make(AppResources.UnsubscribedToService, null, "OK", TimeSpan.FromSeconds(5), StyleService.SnackbarSuccess()).Show();
		}
		catch (Exception ex)
		{
			WeakReferenceMessenger.Default.Send(new ExceptionMessage(ex));
		}
		finally
		{
			IsBusy = false;
		}
	}

	async Task SubscribeAsync()
	{
		try
		{
			if (IsBusy) return;
			IsBusy = true;

			// Mirrors UnsubscribeAsync: the flag is set first, then the service call and success
			// snackbar follow.
			IsSubscribed = true;
			await _dataManagementService.SubscribeToGroupAsync(_subscriptionItem);
			await Snackbar.Make(AppResources.SubscribedToService, null, "OK", TimeSpan.FromSeconds(5), StyleService.SnackbarSuccess()).Show();
		}
		catch (Exception ex)
		{
			WeakReferenceMessenger.Default.Send(new ExceptionMessage(ex));
		}
		finally
		{
			IsBusy = false;
		}
	}

	async Task ToggleFavouriteCommandAsync()
	{
		// The favourite change and its snackbar both run on the main thread.
		await MainThread.InvokeOnMainThreadAsync(async () =>
		{
			await (IsFavourite == true ? UnFavouriteAsync() : FavouriteAsync());
		});

	}

	async Task FavouriteAsync()
	{
		// Stores the same code that UpdateFavouritesKnowledge checks. Unlike subscribing, there is
		// no busy guard or exception handling here.
		_favouritesService.AddService(TicketMachine.Code);
		IsFavourite = true;
		await Snackbar.Make(AppResources.AddedToFavourites, null, "OK", TimeSpan.FromSeconds(5), StyleService.SnackbarSuccess()).Show();
	}

	async Task UnFavouriteAsync()
	{
		// Removes by the same ticket machine code that FavouriteAsync added.
		_favouritesService.RemoveService(TicketMachine.Code);
		IsFavourite = false;
		await Snackbar.Make(AppResources.RemovedToFavourites, null, "OK", TimeSpan.FromSeconds(5), StyleService.SnackbarSuccess()).Show();
	}
}
