/*
 * Shows a generic message popup bound to its view model; its button runs the model's callback,
 * then asks the shell to close the popup.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Graphics;

namespace PelriTia.Views.Messaging;

public partial class GenericMessagePopup : Popup<bool>
{
    private void Button_Clicked(object sender, EventArgs e)
    {
        ((GenericMessagingViewModel)BindingContext).OnButtonClicked?.Invoke();
        ((GenericMessagingViewModel)BindingContext).popupService.ClosePopupAsync(Shell.Current);
    }
    public GenericMessagePopup(GenericMessagingViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
