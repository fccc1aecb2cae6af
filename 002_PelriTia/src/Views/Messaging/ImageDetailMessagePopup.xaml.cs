/*
 * Shows an image detail popup bound to its view model; its button runs the model's callback, then
 * asks the shell to close the popup.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Graphics;

namespace PelriTia.Views.Messaging;

public partial class ImageDetailMessagePopup : Popup<bool>
{
    private void Button_Clicked(object sender, EventArgs e)
    {
        // Any exception from the callback is swallowed, and the close request is then skipped.
        try
        {
            ((ImageDetailMessagingViewModel)BindingContext).OnButtonClicked?.Invoke();
            ((ImageDetailMessagingViewModel)BindingContext).popupService.ClosePopupAsync(Shell.Current);
        }
        catch (Exception)
        {
        }
    }
    public ImageDetailMessagePopup(ImageDetailMessagingViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
