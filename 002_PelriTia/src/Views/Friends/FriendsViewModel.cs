/*
 * Lists the user's friends and lets them add or remove friends. When the page is opened with a
 * ticket, picking a friend gifts that ticket to them. Navigation passes a "Ticket" query value,
 * and ApplyQueryAttributes copies its code into TicketCode, which gifting requires. Adding and
 * removing both end by calling GetFriendsCommandAsync, which replaces Items with the data
 * service's result. Each command sets IsBusy and clears it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http.Json;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Flurl;
using Flurl.Http;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;
using PelriTia.Models;
using static PelriTia.Models.WeakReferenceMessages;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using PelriTia.Views.Messaging;


#pragma warning disable MVVMTK0045
#pragma warning disable CS8629
#nullable disable warnings
namespace PelriTia.Views.Friends;

public partial class FriendsViewModel : BaseViewModel, IQueryAttributable
{
    public IAsyncRelayCommand GetFriendsCommand { get; }
    public IAsyncRelayCommand AddFriendCommand { get; }
    public IAsyncRelayCommand<FriendEntity> RemoveFriendCommand { get; }
    public IAsyncRelayCommand<FriendEntity> SelectFriendCommand { get; }

    [ObservableProperty]
    List<FriendEntity>? items;

    [ObservableProperty]
    string ticketCode;

    public FriendsViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        // The refresh command passes force true to the data service. The page-appearing load uses
        // the default of false.
        GetFriendsCommand = new AsyncRelayCommand(() => GetFriendsCommandAsync(true));
        AddFriendCommand = new AsyncRelayCommand(AddFriendCommandAsync);
        RemoveFriendCommand = new AsyncRelayCommand<FriendEntity>(RemoveFriendCommandAsync);
        SelectFriendCommand = new AsyncRelayCommand<FriendEntity>(SelectFriendCommandAsync);
    }

    async Task AddFriendCommandAsync()
    { 
        // AddFriendViewModel closes with true after a successful add, so that result becomes the
        // force flag of the reload. A cancelled popup reloads without forcing.
        var result = (await popupService.ShowPopupAsync<AddFriendViewModel, bool>(Shell.Current, IStyleService.DefaultPopupOptions)).Result;
        await GetFriendsCommandAsync(result);
    }

    async Task RemoveFriendCommandAsync(FriendEntity item)
    {
        // Null items and taps made during another operation are ignored.
        if (IsBusy || item == null)
            return;

        try
        {
            IsBusy = true;
            await dataManagementService.DeleteFriendAsync(item);
            Snackbar.Make("Friend removed!",
                            null,
                            "OK",
                            TimeSpan.FromSeconds(5),
                            StyleService.SnackbarSuccess()).Show();
            // Reloads with force true so the deleted friend disappears from Items.
            await GetFriendsCommandAsync(true);
        }
        catch(Exception ex)
        {
            HandleException(ex, "Cannot remove friend");
        }
        finally
        {
            IsBusy = false;
        }
    }

    public async Task GetFriendsCommandAsync(bool force = false)
    {
        if (IsRefreshing && IsBusy)
            return;

        try
        {
            IsBusy = true;
            IsRefreshing = true;

            // Replaces the whole list rather than merging into it, so the bound view rebinds to
            // the new list.
            Items = await dataManagementService.GetFriendsAsync(force);
        }
        catch (Exception ex)
        {
            HandleException(ex, "Cannot get friends");
        }
        finally
        {
            IsBusy = false;
            IsRefreshing = false;
        }
    }

    async Task SelectFriendCommandAsync(FriendEntity item)
    {
        // Without a ticket code from the query attributes, selecting a friend does nothing.
        if (IsBusy || item == null || String.IsNullOrEmpty(TicketCode))
            return;

        try
        {
            IsBusy = true;
            // Sends the ticket code together with the selected friend's Id.
            await dataManagementService.GiftTicketAsync(TicketCode, item.Id);
            // Broadcasts a message so that listeners clear their cached ticket and booking data
            // after the gift.
            WeakReferenceMessenger.Default.Send(new ClearMyTicketsAndBookingsCache());
            await popupService.ShowPopupAsync<GenericMessagingViewModel>(
                    Shell.Current,
                    IStyleService.DefaultPopupOptions,
                    new Dictionary<string, object>
                    {
                        {  "Image", "ic_gift_64_colour" },
                        {  "Title", $"Your ticket has been gifted to {item.Friend.FirstName} {item.Friend.LastName}!" },
                        {  "Message", $"Your recipient will be notified via email and will be provided instructions to activate their tickets." }
                    });

            // Navigates back only after the confirmation popup has been closed.
            await navigationService.GoBackAsync();
        }
        catch(Exception ex)
        {
            HandleException(ex, "Cannot gift ticket");
        }
        finally
        {
            IsBusy = false;
        }
    }

    internal override async Task OnAppearing()
    {
        // Loads friends without forcing each time the page appears.
        Task.Run(() =>
        {
            GetFriendsCommandAsync();
        });
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue("Ticket", out var v))
        {
            // Only a MyTicketItemViewModel value sets TicketCode. A missing key or a value of any
            // other type leaves TicketCode unchanged.
            if (v is MyTicketItemViewModel ticket)
            {
                TicketCode = ticket.TicketCode;
            }
        }
    }

    internal override Task OnDisappearing() => Task.CompletedTask;
}
