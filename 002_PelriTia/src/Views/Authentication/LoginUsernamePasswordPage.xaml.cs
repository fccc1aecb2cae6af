/*
 * Login page that takes a LoginViewModel in its constructor and binds its XAML to it.
 */
using CommunityToolkit.Maui.Behaviors;

namespace PelriTia.Views.Authentication;

public partial class LoginUsernamePasswordPage : ContentPage
{
	public LoginUsernamePasswordPage(LoginViewModel vm)
	{
		InitializeComponent();
		this.BindingContext = vm;
	}

}
