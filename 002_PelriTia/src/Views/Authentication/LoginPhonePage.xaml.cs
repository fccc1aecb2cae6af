/*
 * Loads the page's XAML and makes the given AuthenticationViewModel the default source for its
 * bindings.
 */
using CommunityToolkit.Mvvm.Input;
using PelriTia.Resources.StringResources;
using PelriTia.Views;

namespace PelriTia.Views.Authentication;
public partial class LoginPhonePage : ContentPage {
    public LoginPhonePage(AuthenticationViewModel vm) {
        InitializeComponent();
        this.BindingContext = vm;
    }
}
