/*
 * Drives the notifications list. It loads notifications for a signed-in user, keeps them newest
 * first, and sends a tapped notification to a booking, a service update or a notification detail
 * page. Loading and selection share the IsBusy flag, so a call that arrives while either one is
 * running returns at once. The page's appearing hook starts an unforced load, and the refresh
 * command forces one.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.Views.Company;

namespace PelriTia.Views.Notifications;

public partial class NotificationsViewModel : BaseViewModel
{
	#region Public Properties

	/// <summary>
	/// Each load replaces the whole list instead of changing it in place, so the generated property
	/// raises its change notification. The list starts empty.
	/// </summary>
	[ObservableProperty]
    List<NotificationItem> items;
				
	public IAsyncRelayCommand<NotificationItem> ItemSelectedCommand { get; }
				
	public IAsyncRelayCommand GetItemsCommand { get; }

	public IAsyncRelayCommand NotificationSettingsCommand { get; }
				
    #endregion

    #region Constructor

    public NotificationsViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
	{
        Items = [];
        ItemSelectedCommand = new AsyncRelayCommand<NotificationItem>(ItemSelectedCommandAsync);
        // This is the refresh path, so it passes force as true, unlike OnAppearing.
        GetItemsCommand = new AsyncRelayCommand(() => GetItemsCommandAsync(true));
        NotificationSettingsCommand = new AsyncRelayCommand(NotificationSettingsCommandAsync);

    }

    #endregion

    #region Methods

    protected async Task GetItemsCommandAsync(bool force = false)
    {
        try
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            // When the user is signed out, nothing is fetched and Items keeps its previous
            // contents.
            if (authenticationService.IsLoggedIn)
            {
                var data = await dataManagementService.GetNotificationsAsync(force);
                // Sorting by Date descending puts the latest notification at index 0.
                Items = [.. data.Objects.OrderByDescending(x => x.Date)]; 
            }
            
        }
        catch (Exception)
        {
            await DisplayErrorMessage(AppResources.NoNotifications, AppResources.NoNotificationWarning);
        }
        finally
        {
            IsBusy = false;
            // Also stops the refresh indicator, whichever path led here.
            IsRefreshing = false;
        }

    }

    protected async Task ItemSelectedCommandAsync(NotificationItem? item)
    {
        try
        {
            if (IsBusy)
            {
                return;
            }
            if (item != null)
            {  
                IsBusy = true;
                await Task.CompletedTask;

                if (item.Type == NotificationType.Booking)
                {
                    // Only a journey-started booking notification that carries a booking id opens
                    // that booking. Every other booking notification falls through to the My
                    // Bookings route.
                    if (item.Event == NotificationEvent.JourneyStarted && item.Details.Booking != null)
                    {
                        var id = item.Details.Booking.Id;
                        if (id.HasValue)
                        {
                            // The Action entry holds a callback that navigates to the same booking
                            // again, passing only its Id.
                            await navigationService.GoToAsync("Booking", new Dictionary<string, object>
                            {
                                {"Id", id.Value},
                                {"Action", async () => { await navigationService.GoToAsync("Booking", new Dictionary<string, object>
                                {
                                    {"Id", id.Value},
                                }, true); }}
                            }, true);
                            return;
                        }
                    }
                    await navigationService.GoToAsync("///Bookings_MyBookings", true);
                }

                // Notification types other than Booking and Manual lead to no navigation.
                if (item.Type == NotificationType.Manual)
                {
                    if (item.Event == NotificationEvent.Service || item.Event == NotificationEvent.Region)
                    {
                        // A Service or Region notification without a service update does nothing.
                        if (item.Details.ServiceUpdate != null)
                        {
                            await navigationService.GoToAsync("Company_ServiceUpdates_Item", new Dictionary<string, object>
                            {
                                {"Item", new ServiceUpdateModel(item.Details.ServiceUpdate) }
                            }, true);
                        }
                    }
                    else
                    {
                        
                        // Any other manual event opens the detail page with a NotificationModel,
                        // which prepares the HTML message.
                        await navigationService.GoToAsync("Notification", new Dictionary<string, object>
                        {
                            {"Item", new NotificationModel(item) },
                        }, true);
                        
                    }
                }
            } 
        }
        catch (Exception ex)
        {
            // Selection failures go to the shared exception handler rather than to the error
            // dialog used for loading.
            await HandleException(ex, "", ErrorResources.Error, false);
        }
        finally
        {
            IsBusy = false;
        }
    }

    protected async Task NotificationSettingsCommandAsync()
    {
        await navigationService.GoToAsync("Subscriptions", true);
    }

    #endregion
    #region Overrides
    internal override async Task OnAppearing()
    {
        // Starts the load on a thread-pool thread without awaiting it, so appearing finishes
        // before the data arrives. The load is not forced.
        Task.Run(() =>
        {
            _ = GetItemsCommandAsync();
        });
    }


    internal override Task OnDisappearing() { return Task.CompletedTask; }
    #endregion
}
