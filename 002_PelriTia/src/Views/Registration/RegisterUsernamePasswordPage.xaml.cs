/*
 * Shows a registration page that builds its XAML-defined controls, then binds them to the supplied
 * view model.
 */
using CommunityToolkit.Maui.Behaviors;
using PelriTia.Resources.StringResources;

namespace PelriTia.Views.Registration;

public partial class RegisterUsernamePasswordPage : ContentPage
{
    public RegisterUsernamePasswordPage(RegistrationViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}
}
