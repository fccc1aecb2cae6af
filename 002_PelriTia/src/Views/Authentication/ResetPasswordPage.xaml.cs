/*
 * Builds the page from its XAML markup and binds it to the view model passed in.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Graphics;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.Authentication;

public partial class ResetPasswordPage : ContentPage
{
    public ResetPasswordPage(ResetPasswordViewModel vm)
    {
        InitializeComponent();
        // XAML bindings on this page resolve against this view model.
        BindingContext = vm;
    }
}
