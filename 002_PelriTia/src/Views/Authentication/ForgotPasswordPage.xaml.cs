/*
 * Loads the page's XAML layout and makes the given ForgotPasswordViewModel its data-binding
 * source.
 */
using CommunityToolkit.Mvvm.Input;
using PelriTia.Resources.StringResources;
using PelriTia.Views;

namespace PelriTia.Views.Authentication;

public partial class ForgotPasswordPage : ContentPage {
    public ForgotPasswordPage(ForgotPasswordViewModel vm) {
        InitializeComponent();
        this.BindingContext = vm;
    }
}
