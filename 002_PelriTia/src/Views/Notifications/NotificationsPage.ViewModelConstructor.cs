/*
 * Builds the notifications page and binds its XAML to the supplied view model.
 */
using Microsoft.Maui.Controls;
using PelriTia.ViewModels.Notifications;

namespace PelriTia.Views.Notifications;

public partial class NotificationsPage : ContentPage
{
    // Constructor principal
    public NotificationsPage(NotificationsViewModel viewModel)
    {
        InitializeComponent();
        // Set after InitializeComponent, so the XAML-created controls exist and inherit this
        // context.
        BindingContext = viewModel;
    }
}
