/*
 * Shows a confirmation popup bound to the given view model; confirming runs the model's optional
 * callback and closes with true, while cancelling closes with false.
 */
using CommunityToolkit.Maui.Views;
using System;

namespace PelriTia.Views.Messaging;

public partial class ConfirmMessagePopup : Popup<bool>
{
	public ConfirmMessagePopup(ConfirmMessagingViewModel vm)
	{
		InitializeComponent();
		BindingContext= vm;
    }

    /// <summary>
    /// The callback runs before the close request, and may be null.
    /// </summary>
    private void Button_Clicked(object sender, EventArgs e)
    {
        ((ConfirmMessagingViewModel)BindingContext).OnButtonClicked?.Invoke();
		((ConfirmMessagingViewModel)BindingContext).popupService.ClosePopupAsync<bool>(Shell.Current, true);
    }

    /// <summary>
    /// Never invokes the callback.
    /// </summary>
    private void CancelButton_Clicked(object sender, EventArgs e)
    {
        ((ConfirmMessagingViewModel)BindingContext).popupService.ClosePopupAsync<bool>(Shell.Current, false);
    }
}
