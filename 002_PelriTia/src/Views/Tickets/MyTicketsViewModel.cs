/*
 * Loads the user's tickets from dataManagementService and turns them into MyTicketItemViewModel
 * objects kept in AllItems. It then shows either the expired tickets or the active, purchased,
 * pending and paused ones in the grouped Items collection, depending on IsShowingExpired. Tapping
 * a ticket picks an action from its status: show a message, add the fare to the cart, confirm and
 * resume, confirm and activate, or open the ticket page. The list reloads when the page appears,
 * on pull-to-refresh, after a resume or activation, and on a 30-second countdown while any ticket
 * is pending; the countdown is reset when the page disappears.
 */
using CommunityToolkit.Mvvm.Collections;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Humanizer;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using PelriTia.Views.Messaging;

namespace PelriTia.Views.Tickets;

public partial class MyTicketsViewModel : BaseViewModel
{
    [ObservableProperty]
    bool isShowingExpired;

    [ObservableProperty]
    DateTime? cached;

    /// <summary>
    /// Holds the full, unfiltered result of the last load, so switching the expired filter rebuilds
    /// Items from memory without fetching again.
    /// </summary>
    List<MyTicketItemViewModel> AllItems = [];

    public ObservableGroupedCollection<string, MyTicketItemViewModel> Items { get; set; } = [];

    partial void OnIsShowingExpiredChanged(bool value)
    {
        // Items is bound to the view and this runs after loads that start on a thread-pool task
        // from OnAppearing, so the rebuild is posted to the main thread.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // Items is cleared and refilled with new groups rather than patched, so each change of
            // filter or data replaces every group.
            Items.Clear();
            if (value)
                foreach (var g in AllItems.Where(x => x.IsExpired).GroupByPurchaseDate())
                {
                    Items.Add(g);
                }
            else
                foreach (var g in AllItems.Where(x => x.IsActive || x.IsPurchased || x.IsPending || x.IsPaused).GroupByPurchaseDate())
                {
                    Items.Add(g);
                }
        });
    }

    public CountdownViewModel RetryCountdown { get; set; } = new("");

    public MyTicketsViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        // Pull-to-refresh passes force as true, while the appearing and countdown paths call with
        // the default false.
        GetTickets_Command = new AsyncRelayCommand(() => GetTickets_CommandAsync(true));
        GiftTicket_Command = new AsyncRelayCommand<MyTicketItemViewModel>(GiftTicket_CommandAsync);
        TicketTapped_Command = new AsyncRelayCommand<MyTicketItemViewModel>(TicketTapped_CommandAsync);
        ActivatedTicketTapped_Command = new AsyncRelayCommand<PaymentOrderDetailTripViewModel>(ActivatedTicketTapped_CommandAsync);
    }

    private async Task ActivatedTicketTapped_CommandAsync(PaymentOrderDetailTripViewModel trip)
    {
        if (trip != null)
        {
            await OpenTicket(trip.TicketId, trip.TripId);
        }
    }

    private async Task TicketTapped_CommandAsync(MyTicketItemViewModel ticket)
    {
        // Ignores taps while a load or another tap is running, so two popups or navigations cannot
        // start at once.
        if (IsBusy || ticket == null)
            return;
        try
        {
            IsBusy = true;

            if (ticket.Status == TicketStatus.NotDetermined)
            {
                await DisplayErrorMessage(ErrorResources.Error,"Please open a trip");

                return;
            }

            if (ticket.Status == TicketStatus.Pending)
            {
                await DisplayErrorMessage(
                    AppResources.Pending,
                    AppResources.PullToRefreshTicketProcessing
                );
                return;
            }

            if (ticket.Status == TicketStatus.Expired)
            {
                await AddToCart(ticket);
                return;
            }

            if (ticket.Status == TicketStatus.Paused)
            {
                var yes = await popupService.ShowPopupAsync<ConfirmMessagingViewModel, bool>(Shell.Current, options: IStyleService.DefaultPopupOptions, shellParameters: new Dictionary<string, object>
                {
                    ["Title"] = AppResources.ConfirmTicketResumeTitle,
                    ["Message"] = AppResources.ConfirmTicketResumeTitle,
                    ["Button"] = AppResources.Yes,
                    ["CancelButton"] = AppResources.Cancel
                });

                // A cancelled confirmation gives a false Result and leaves the ticket paused.
                if (yes.Result)
                {
                    try
                    {
                        await dataManagementService.ResumeTicket(ticket.TicketCode);
                        // Reloads so the resumed ticket shows its new status in the list.
                        await GetTickets_CommandAsync(true);
                    }
                    catch (Exception ex)
                    {
                        await HandleException(ex, "", ErrorResources.CannotResumeTicket);
                    }
                }

                return;
            }

            // A purchased ticket whose DateCanActivateState is not OK skips activation and falls
            // through to opening the ticket below.
            if (ticket.Status == TicketStatus.Purchased && ticket.DateCanActivateState == DateCanActivateState.OK)
            {
                var yes = await popupService.ShowPopupAsync<TicketActivationViewModel, bool>(Shell.Current, options: IStyleService.DefaultPopupOptions, shellParameters: new Dictionary<string, object>
                {
                    ["Ticket"] = ticket
                });

                if (yes.Result)
                {
                    try
                    {
                        await dataManagementService.ActivateTicket(ticket.TicketCode, ticket.Id);
                        await GetTickets_CommandAsync(true);
                        // Runs only if activation and the reload did not throw, so a failed
                        // activation shows an error instead of opening the ticket.
                        await OpenTicket(ticket.Id);
                    }
                    catch (Exception ex)
                    {
                        await HandleException(ex, "", ErrorResources.CannotViewTicketTitle);
                    }
                }

                return;
            }

            await OpenTicket(ticket.Id);
        }
        catch (Exception ex)
        {
            crashService.RecordException(ex);
            await HandleException(ex, "This has been logged for further investgation.", ErrorResources.Error);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// tripId stays null for taps on the ticket list and is set only when an activated trip is
    /// tapped.
    /// </summary>
    async Task OpenTicket(int id, int? tripId = null)
    {
        await navigationService.GoToAsync("MTicket", new Dictionary<string, object>
        {
            { "Id", id },
            { "TripId", tripId }
        });
    }

    private async Task AddToCart(MyTicketItemViewModel ticket)
    {
        try
        {
            IsBusy = true;
            // Adds the expired ticket's fare, not the ticket itself; navigation to the cart is
            // skipped if this throws.
            await dataManagementService.AddToCart(ticket.Ticket.Fare.Id);
            await navigationService.GoToAsync("Cart");
        }
        catch (Exception ex)
        {
            await HandleException(ex, ErrorResources.CannotAddToCart, ErrorResources.CannotAddToCartTitle);
        }
        finally
        {
            IsBusy = false;
        }
    }

    private async Task GiftTicket_CommandAsync(MyTicketItemViewModel model)
    {
        await navigationService.GoToAsync("Friends", new Dictionary<string, object>
        {
            { "Ticket", model }
        });
    }

    /// <summary>
    /// Reloads from the server, as pull-to-refresh does.
    /// </summary>
    public Task RefreshTicketsAsync() => GetTickets_CommandAsync(true);

    private async Task GetTickets_CommandAsync(bool force = false)
    {
        // Returns early only when both flags are set; a busy state alone does not block a load.
        if (IsRefreshing && IsBusy)
            return;
        try
        {
            IsBusy = true;

            var data = await dataManagementService.GetMyTickets(force);

            // Replaces the whole list, so tickets missing from the new response disappear.
            AllItems = [.. data.Data.Objects.Select(MyTicketItemViewModel.Convert)];
            // Reapplies the current filter so Items reflects the new data.
            OnIsShowingExpiredChanged(IsShowingExpired);

            // Cached is null when the data is under a minute old and otherwise holds its creation
            // time; data created five minutes ago sets Cached to that time.
            Cached = data.CreatedDate >= DateTime.Now.AddMinutes(-1) ? null : data.CreatedDate;

            // If there are pending tickets, refresh every 30 seconds until they activate
            if (AllItems.Any(x => x.Status == TicketStatus.Pending))
                RetryCountdown.SetExpiry(DateTime.Now.AddSeconds(30), CountdownExpiredCallback());
        }
        catch (Exception ex)
        {
            await HandleException(ex, ErrorResources.CannotGetTicket, ErrorResources.CannotGetTicketTitle);
        }
        finally
        {
            // Both flags are cleared even on failure, so the pull-to-refresh spinner always stops.
            IsBusy = false;
            IsRefreshing = false;
        }
    }

    #region Commands
    public IAsyncRelayCommand GetTickets_Command { get; }

    public IAsyncRelayCommand<MyTicketItemViewModel> GiftTicket_Command { get; }

    public IAsyncRelayCommand<MyTicketItemViewModel> TicketTapped_Command { get; }

    public IAsyncRelayCommand<PaymentOrderDetailTripViewModel> ActivatedTicketTapped_Command { get; }
    #endregion

    #region Life Cycle
    internal override async Task OnAppearing()
    {
        // The menu update and the load are not awaited, so OnAppearing returns at once and errors
        // surface only through HandleException inside the load.
        _ = Task.Run(() =>
        {
            navigationService.SetActionMenuItems(DynamicMenuKey.BuyTickets);
            _ = GetTickets_CommandAsync();
        });
    }

    internal override async Task OnDisappearing()
    {
        // Stops the pending-ticket countdown so no reload fires while the page is hidden.
        RetryCountdown.Reset();
        await Task.CompletedTask;
    }
    #endregion
    
    private Func<Task> CountdownExpiredCallback()
    {
        // The callback starts a non-forced reload without awaiting it; that reload sets the
        // countdown again if a ticket is still pending.
        return () =>
        {
            _ = GetTickets_CommandAsync();
            return Task.CompletedTask;
        };
    }
}

public static class TicketExtensions
{
    public static ObservableGroupedCollection<string, MyTicketItemViewModel> GroupByPurchaseDate(this IEnumerable<MyTicketItemViewModel> list)
    {
        // Tickets bought within the last three minutes share the PurchasedJustNow group, and the
        // rest are grouped by the full month name and four-digit year in the current culture.
        // GroupBy keeps the order in which each key first appears, so group order follows the
        // input order.
        return new ObservableGroupedCollection<string, MyTicketItemViewModel>(
            list.GroupBy(x => x.PurchasedDate > DateTime.Now.AddMinutes(-3) ? Resources.StringResources.AppResources.PurchasedJustNow : $"{x.PurchasedDate:MMMM yyyy}").Select(g =>
            {
                return new ObservableGroup<string, MyTicketItemViewModel>(
                    g.Key,
                    g
                );
            })
        );
    }
}
