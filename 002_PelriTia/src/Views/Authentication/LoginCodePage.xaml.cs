/*
 * Loads the page's XAML and binds it to an AuthenticationViewModel, the same type LoginPhonePage
 * takes.
 */
using CommunityToolkit.Mvvm.Input;
using PelriTia.Resources.StringResources;
using PelriTia.Views;

namespace PelriTia.Views.Authentication;

public partial class LoginCodePage : ContentPage {
    public LoginCodePage(AuthenticationViewModel vm) {
        InitializeComponent();
        this.BindingContext = vm;
    }
}
