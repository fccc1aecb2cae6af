/*
 * Displays a notification's details from the given view model, and sends links clicked in the web
 * view to the system browser, except local file and blank pages.
 */
using PelriTia.Models;
using System;

namespace PelriTia.Views.Notifications;

public partial class NotificationDetailPage : ContentPage
{
    public NotificationDetailPage(NotificationViewModel vm)
    {
        InitializeComponent();

        this.BindingContext = vm;
    }

    private void UpdateContent_Navigating(object sender, WebNavigatingEventArgs args)
    {
        if (args.Url.StartsWith("file://") || args.Url.StartsWith("about:blank"))
        {
            return;
        }
        Browser.OpenAsync(args.Url, BrowserLaunchMode.SystemPreferred);
        // Cancelling keeps the embedded web view on its current content.
        args.Cancel = true;
    }
}
