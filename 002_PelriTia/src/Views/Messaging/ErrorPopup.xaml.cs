/*
 * Shows an error popup bound to its view model and closes when the model raises OnClose.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Graphics;
using PelriTia.Models;

namespace PelriTia.Views.Messaging;

public partial class ErrorPopup : Popup<bool>
{
    public ErrorPopup(ErrorMessagingViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        // The value passed to OnClose becomes the popup's result, closed through the current
        // page's navigation.
        vm.OnClose += async result => await vm.popupService.ClosePopupAsync(CurrentPage.Navigation!, result);
    }
}
