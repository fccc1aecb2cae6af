/*
 * Menu view model that has the navigation service set the account menu on a background task when
 * the view appears, and does nothing when it disappears.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using MibeNo;
using PelriTia.Views;

namespace PelriTia.Views.Menu;

public class MenuViewModel : BaseViewModel
{
    bool askedOnceNoNeedToKeepOnAtThem;

    /// <summary>
    /// Initializes a new instance of the <see cref="MenuViewModel"/> class.
    /// </summary>
    public MenuViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <inheritdoc/>
    internal override async Task OnAppearing()
    {
        // The task is discarded, so OnAppearing returns without waiting for the menu to be set.
        _ = Task.Run(async () => {
            navigationService.SetAccountMenu();
        });
    }

    /// <inheritdoc/>
    internal override async Task OnDisappearing()
    {
        // Disappearing needs no cleanup.
        await Task.CompletedTask;
    }
}
