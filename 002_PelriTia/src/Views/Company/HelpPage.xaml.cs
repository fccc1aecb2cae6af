/*
 * Shows a help page bound to the injected view model, and hides MessageField's on-screen keyboard
 * whenever a HideKeyboardMessage is sent.
 */
using CommunityToolkit.Mvvm.Messaging;
using static PelriTia.Models.WeakReferenceMessages;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.Company;

public partial class HelpPage : ContentPage
{
    public HelpPage(HelpViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        // The default WeakReferenceMessenger holds this page only weakly, so the registration does
        // not keep the page alive.
        WeakReferenceMessenger.Default.Register<HideKeyboardMessage>(this, (r, m) =>
        {
            MessageField.HideSoftInputAsync(CancellationToken.None);
        });
    }
}
