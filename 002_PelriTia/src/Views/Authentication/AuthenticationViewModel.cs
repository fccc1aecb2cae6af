/*
 * Base view model for the authentication screens that wires four async commands. Three of them
 * navigate to the register, forgot-password and phone-login routes. The fourth calls a virtual
 * step that finishes at once here and that derived view models can replace.
 */
using CommunityToolkit.Mvvm.Input;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using PelriTia.Views._Controls;
using PelriTia.Views.Bookings;

namespace PelriTia.Views.Authentication;

public class AuthenticationViewModel : BaseViewModel
{
    /// <summary>
    /// Set only from the constructor and nothing in this class reads it; being internal, derived
    /// view models in the assembly can reach it.
    /// </summary>
    internal IFirebaseConfigService _configService;

    public AuthenticationViewModel(IServiceProvider serviceProvider,
                                   IFirebaseConfigService configService) : base(serviceProvider)
    {
        _configService = configService;

        GoToRegisterCommand = new AsyncRelayCommand(GoToRegisterCommandAsync);
        GoToForgotPasswordCommand = new AsyncRelayCommand(GoToForgotPasswordCommandAsync);
        GoToOtherLoginCommand = new AsyncRelayCommand(GoToOtherLoginCommandAsync);
        NextCommand = new AsyncRelayCommand(NextCommandAsync);
    }

    /// <summary>
    /// NextCommand is bound to this virtual method in the constructor, so a subclass that overrides
    /// it changes what the command does without rewiring it.
    /// </summary>
    protected virtual async Task NextCommandAsync()
    {
        await Task.CompletedTask;
    }

    private async Task GoToOtherLoginCommandAsync()
    {
        await navigationService.GoToAsync("Authentication_LoginPhone", true);
    }

    private async Task GoToForgotPasswordCommandAsync()
    {
        await navigationService.GoToAsync("Authentication_ForgotPassword", true);
    }

    private async Task GoToRegisterCommandAsync()
    {
        await navigationService.GoToAsync("Registration_Register", true);
    }

    internal override Task OnAppearing() => NotImplmented();

    internal override Task OnDisappearing() => NotImplmented();

    public IAsyncRelayCommand GoToRegisterCommand { get; }
    public IAsyncRelayCommand GoToForgotPasswordCommand { get; }
    public IAsyncRelayCommand GoToOtherLoginCommand { get; }
    public IAsyncRelayCommand NextCommand { get; }
}
