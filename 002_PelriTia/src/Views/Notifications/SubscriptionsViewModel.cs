/*
 * Lists notification subscriptions from the data management service, shows them grouped by type,
 * and lets the user toggle each one. Setting Items raises a change for GroupedItems, which
 * regroups the list each time it is read. Subscribe and unsubscribe use the base IsBusy flag as a
 * guard, change the item's flag before calling the service, and show a five-second success
 * snackbar. Errors go to HandleException with a localized title. OnAppearing loads without
 * forcing, while the refresh command forces a reload.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Humanizer;
using Flurl.Http;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using System.Data;
namespace PelriTia.Views.Notifications;

public partial class SubscriptionsViewModel : BaseViewModel
{
	/// <summary>
	/// Because of NotifyPropertyChangedFor, the view re-reads GroupedItems whenever Items is
	/// replaced.
	/// </summary>
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(GroupedItems))]
	List<SubscriptionItem>? items;		
	
	public IAsyncRelayCommand OpenAppSettingsCommand { get; }
	public IAsyncRelayCommand GetSubsCommand { get; }
	public IAsyncRelayCommand<SubscriptionItem> ToggleSubscribeCommand { get; }
	public SubscriptionsViewModel(
		IServiceProvider serviceProvider ) 
		: base( serviceProvider)
	{
		this.OpenAppSettingsCommand = new AsyncRelayCommand( OpenAppSettingsCommandAsync );
		this.GetSubsCommand = new AsyncRelayCommand( () => this.GetSubsCommandAsync(true) );
		ToggleSubscribeCommand = new AsyncRelayCommand<SubscriptionItem>(ToggleSubscribeCommandAsync);
	}	
	
	/// <summary>
	/// Nothing is cached here, and a null Items list gives an empty list so the binding always gets
	/// a collection.
	/// </summary>
	public List<GroupedItemsList> GroupedItems
	{
		get
		{
			if (Items == null)
			{
				return new List<GroupedItemsList>();
			}

			return GroupItemsShared(Items);
		}
	}
	List<GroupedItemsList> GroupItemsShared(List<SubscriptionItem> items)
	{
		// Group them by Type and then transform the grouping to a list
		var titles = items.GroupBy( x => x.Type, x => x);
		List<GroupedItemsList> itemsToDisplay = [];
		foreach (var titleGroup in titles)
		{
			// Each type becomes one heading with its subscriptions under it, in their original
			// order.
			itemsToDisplay.Add(new GroupedItemsList(HeadingString(titleGroup), titleGroup));
		}

		// Sort
		return itemsToDisplay
			.OrderBy(x=>x.Heading)
			.ToList();
	}

	static string HeadingString(IGrouping<AppNotificationActionEnum, SubscriptionItem> item)
	{
		// Generic items are headed "Network" and the rest use the enum name. The groups are then
		// sorted by this text, so "Network" sorts alphabetically among the enum names.
		if(item.Key == AppNotificationActionEnum.Generic)
		{
			return "Network";
		}

		return item.Key.ToString();
	}

	public Task OpenAppSettingsCommandAsync()
	{
		// This opens the system settings page for the app; the work is synchronous, so a completed
		// task is returned.
		Microsoft.Maui.ApplicationModel.AppInfo.Current.ShowSettingsUI();
		return Task.CompletedTask;
	}

	async Task UnsubscribeAsync(SubscriptionItem item)
	{
		try
		{
			// A call made while another operation has IsBusy set returns without changing the
			// item.
			if (IsBusy) return;
			IsBusy = true;

			item.IsSubscribed = false;
			await dataManagementService.UnSubscribeToGroupAsync(item);

			// Notify
			var snackbar = Snackbar.Make(AppResources.Unsubscribed, null, "OK", TimeSpan.FromSeconds(5), StyleService.SnackbarSuccess());
			_ = await snackbar.Show();
		}
		catch (Exception ex)
		{
			HandleException(ex, "", AppResources.Subscriptions);
		}
		finally
		{
			IsBusy = false;
		}
	}

	async Task SubscribeAsync(SubscriptionItem item)
	{
		try
		{
			if (IsBusy) return;
			IsBusy = true;

			// The flag is set before the service call so the bound toggle shows the new state at
			// once.
			item.IsSubscribed = true;
			await dataManagementService.SubscribeToGroupAsync(item);

			// Notify
			var snackbar = Snackbar.Make(AppResources.Subscribed, null, "OK", TimeSpan.FromSeconds(5), StyleService.SnackbarSuccess());
			_ = await snackbar.Show();
		}
		catch (Exception ex)
		{
			HandleException(ex, "", AppResources.Subscriptions);
		}
		finally
		{
			IsBusy = false;
		}
	}
	
	public async Task ToggleSubscribeCommandAsync(SubscriptionItem item)
	{
		// Only a flag that is exactly true leads to unsubscribing; any other value subscribes.
		if (item.IsSubscribed is true)
		{
			UnsubscribeAsync(item);
		}
		else
		{
			SubscribeAsync(item);
		}
	}
	
	public async Task GetSubsCommandAsync(bool force = false)
	{
		if (IsRefreshing && IsBusy) return;

		try
		{
			IsRefreshing = true;
			IsBusy = true;
			// Assigning Items here raises the change that rebuilds GroupedItems.
			Items = await dataManagementService.GetSubscriptionsAsync(force);
		}
		catch (Exception ex)
		{
			HandleException(ex, "", AppResources.NoSubscriptions);
		}
		finally
		{
			IsBusy = false;
			IsRefreshing = false;
		}
	}

	internal override async Task OnAppearing()
	{
		// This passes no argument, so force stays false, unlike GetSubsCommand, which passes true.
		Task.Run(() =>
		{
			GetSubsCommandAsync();
		});
	}

	/// <summary>
	/// Leaving the page needs no cleanup.
	/// </summary>
	internal override Task OnDisappearing() => Task.CompletedTask;
}
