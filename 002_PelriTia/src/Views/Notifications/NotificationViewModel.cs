/*
 * Shows a notification passed in through navigation query parameters and runs an optional async
 * action supplied with it. ApplyQueryAttributes stores both values, and GotoActionCommand later
 * invokes the stored action.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;

namespace PelriTia.Views.Notifications;

public partial class NotificationViewModel : BaseViewModel, IQueryAttributable
{
    [ObservableProperty]
    public NotificationModel? notification;

    [ObservableProperty]
    Func<Task>? buttonAction;

    public NotificationViewModel(IServiceProvider serviceProvider)
        : base(serviceProvider)
    {
        GotoActionCommand = new AsyncRelayCommand(GotoActionCommandAsync);
    }

    #region Commands
    public IAsyncRelayCommand GotoActionCommand { get; }
    #endregion

    private async Task GotoActionCommandAsync()
    {
        // If no action was supplied, the command completes without doing anything.
        if (ButtonAction is not null)
            await ButtonAction();
    }

    #region Query Attributes
    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // A missing key or a value of another type both give null, which replaces any earlier
        // value.
        Notification = query.ContainsKey("Item") ? query["Item"] as NotificationModel : null;
        ButtonAction = query.ContainsKey("Action") ? query["Action"] as Func<Task> : null;
    }
    #endregion

    /// <summary>
    /// Appearing and disappearing do no work here.
    /// </summary>
    internal override Task OnAppearing() => Task.CompletedTask;
    internal override Task OnDisappearing() => Task.CompletedTask;
}
