/*
 * Runs the add-friend popup. The add command validates the bound form, creates the friend through
 * the data service and shows a confirmation popup. It then closes its own popup with a true
 * result, which the opener uses to reload its list. The close command dismisses the popup without
 * a result value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http.Json;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using PelriTia.Views.Messaging;

namespace PelriTia.Views.Friends;

public partial class AddFriendViewModel : BaseViewModel
{
    public IAsyncRelayCommand AddCommand { get; }
    public IAsyncRelayCommand CloseCommand { get; }

    [ObservableProperty]
    NewFriendFormViewModel form = new NewFriendFormViewModel();

    public AddFriendViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        AddCommand = new AsyncRelayCommand(AddCommandAsync);
        // Closes with no result, so the opener receives no true value and does not force a reload.
        CloseCommand = new AsyncRelayCommand(async () =>
        {
            await popupService.ClosePopupAsync(Shell.Current);
        });
    }

    async Task AddCommandAsync()
    {
        try
        {
            // Ignores further add taps while an add is already running.
            if (IsBusy)
                return;
            IsBusy = true;

            // Invalid input throws ValidationException before any service call, so no friend is
            // created from a bad form.
            Form.ValidateOrThrow();
            await dataManagementService.CreateFriendAsync(Form);

            // Awaited, so the popup closes only after the user has dismissed the confirmation.
            await popupService.ShowPopupAsync<GenericMessagingViewModel>(
                    Shell.Current,
                    IStyleService.DefaultPopupOptions,
                    new Dictionary<string, object>
                    {
                        {  "AnimationSource", "11887-ios-tick-burst.json" },
                        {  "Message", "You have successfully added a Friend to your account. You can now use the ticket gifting option to order tickets and gift them to users connected to your account." },
                        {  "Title", "Friend added!" }
                    });

            //update ui
            await popupService.ClosePopupAsync(Shell.Current, true);
        }
        catch (ValidationException ex)
        {
            // This catch comes before the general Exception catch, so validation failures get
            // their own handling instead of the generic error message.
            await HandleValidationException(ex);
        }
        catch (Exception ex)
        {
            await HandleException(ex, "", ErrorResources.Error);
        }
        finally
        {
            // Resets the busy flag on success and on both failure paths, so the add command is
            // usable again.
            IsBusy = false;
        }
    }

    internal override Task OnAppearing() => Task.CompletedTask;
    internal override Task OnDisappearing() => Task.CompletedTask;
}
