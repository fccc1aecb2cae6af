/*
 * Login screen view model that holds the entered credentials, the terms agreement and the
 * password-masking flag, and runs sign-in when NextCommandAsync is invoked. Sign-in needs the
 * terms flag plus a valid email and a non-empty password; it then calls the authentication
 * service, logs an analytics event and navigates back.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using Microsoft.Maui.ApplicationModel;
using PelriTia.Helpers;
using PelriTia.Services;

namespace PelriTia.Views.Authentication;

public partial class LoginViewModel : AuthenticationViewModel
{
    
    [ObservableProperty]
    string username;

    [ObservableProperty]
    string password;

    [ObservableProperty]
    bool hasRegister=true;

    [ObservableProperty]
    bool terms;
    [ObservableProperty]
    bool isPassword=true;

    [ObservableProperty]
    bool hasOtherLogin;

    public LoginViewModel(IServiceProvider serviceProvider, IFirebaseConfigService configService) : base(serviceProvider, configService)
    {
        ViewTermsCommand = new AsyncRelayCommand(ViewTermsCommandAsync);
    }

    public IRelayCommand ToggleIsPassword => new RelayCommand(() => IsPassword = !IsPassword);

    public IAsyncRelayCommand ViewTermsCommand { get; }

    async Task ViewTermsCommandAsync()
    {
        // Adds the app package name as the packageName query parameter to the terms URL read from
        // config.
        await navigationService.GoToUrl(_configService.GetString("url_terms") +$"?packageName={AppInfo.PackageName}", BrowserLaunchMode.SystemPreferred);
    }

    protected override async Task NextCommandAsync()
    {

        // Re-entry guard: this early return also skips the base call.
        if (IsBusy)
            return;
        if (!Terms)
        {
            await DisplayErrorMessage(AppResources.TermsAndConditions, ErrorResources.TermsMustAgreeToTheTerms);
        }
        else if (!string.IsNullOrEmpty(Username) && StringHelper.IsEmailValid(Username) && !string.IsNullOrEmpty(Password))
        {
            // Set before the first await so that a second tap hits the guard above.
            IsBusy = true;
            try
            {
                var result = await authenticationService.Login(new LoginUserPassInputModel()
                {
                    Username = Username,
                    Password = Password,
                    Terms = Terms,
                });
                analyticsService.Log("login", new Dictionary<string, object>
                {
                    { "method", "usernamePassword" }
                });

                await navigationService.GoBackAsync();

            }
            catch (Exception e)
            {
                await HandleException(e, ErrorResources.LoginGeneralMessage, ErrorResources.LoginErrorTitle);

            }
            finally
            {
                // Reset in finally so the form works again after a failed login.
                IsBusy = false;
            }
           
        }


        // Reached after a terms error, invalid input, success or failure alike.
        await base.NextCommandAsync();

    }
}
