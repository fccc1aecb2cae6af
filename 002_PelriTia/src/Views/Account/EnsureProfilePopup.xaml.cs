/*
 * Bool-returning popup that binds to the injected view model and hands it the appearing step once
 * the popup has opened.
 */
using CommunityToolkit.Maui.Views;

namespace PelriTia.Views.Account;

public partial class EnsureProfilePopup : Popup<bool>
{
    public EnsureProfilePopup(EnsureProfileViewModel vm)
    {
        InitializeComponent();
        BindingContext = ViewModel = vm;
    }

    public EnsureProfileViewModel ViewModel { get; }

    void Popup_Opened(object sender, EventArgs e)
    {
        ViewModel.OnAppearing();
    }
}
