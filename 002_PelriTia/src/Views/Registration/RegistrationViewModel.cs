/*
 * Backs the registration screen: it flips password masking, opens the terms page in a browser, and
 * on Next validates the form and registers the user. After a successful registration it logs a
 * sign_up analytics event, moves to Home, and then pushes any completion pages named in
 * configuration. IsBusy guards the Next flow so one request runs at a time.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel;
using PelriTia.Models;
using StringResources = PelriTia.Resources.StringResources;
using PelriTia.Services;
using PelriTia.Views.Authentication;

namespace PelriTia.Views.Registration;

public partial class RegistrationViewModel : AuthenticationViewModel
{
    [ObservableProperty]
    bool isPassword;
    [ObservableProperty]
    RegisterFormViewModel form = new RegisterFormViewModel();

    public RegistrationViewModel(IServiceProvider serviceProvider, IFirebaseConfigService configService) : base(serviceProvider, configService)
    {
        NextCommand = new AsyncRelayCommand(NextCommandAsync);
        ViewTermsCommand = new AsyncRelayCommand(ViewTermsCommandAsync);

        // The password starts masked; ToggleIsPassword inverts this flag.
        IsPassword = true;
    }



    /// <summary>
    /// Expression-bodied, so every read of this property builds a new command.
    /// </summary>
    public IRelayCommand ToggleIsPassword => new RelayCommand(() => IsPassword = !IsPassword);
    public IAsyncRelayCommand ViewTermsCommand { get; }
    public IAsyncRelayCommand NextCommand { get; }

    async Task ViewTermsCommandAsync()
    {
        // The terms URL comes from the config key url_terms with the app's package name added as a
        // query, e.g. base + "?packageName=" + package id.
        await navigationService.GoToUrl(_configService.GetString("url_terms") + "?packageName=" + AppInfo.PackageName, BrowserLaunchMode.SystemPreferred);
    }

    protected override async Task NextCommandAsync()
    {
        try
        {
            // A second tap while a registration is in progress returns without sending another
            // request.
            if (IsBusy)
                return;

            IsBusy = true;

            // An invalid form throws a ValidationException here, so nothing reaches the
            // authentication service and the first catch handles it.
            Form.ValidateOrThrow();

            await authenticationService.Register(new RegisterUserPassInputModel
            {
                Username = Form.Username,
                Password = Form.Password,
                FirstName = Form.Firstname,
                LastName = Form.Lastname,
                Terms = Form.Terms,
            });

            // Log event

            analyticsService.Log("sign_up", new Dictionary<string, object>
            {
                { "method", "usernamePassword" }
            });

            // Pages to show after registration

            var pages = ConfigurationService.Get<string[]>("register_completionFlow")?.ToList() ?? new List<string>();

            // Move to the home page
            await navigationService.GoToAsync("///Home", true);
            // Runs after the Home navigation; the page list comes from register_completionFlow and
            // is empty when that key is absent.
            await navigationService.TryDumpPagesInStack(pages);
        }
        catch (ValidationException ex)
        {
            // Validation failures take their own handler instead of the general registration
            // error.
            await HandleValidationException(ex);
        }
        catch (Exception ex)
        {
            // Any other failure, including from Register or navigation, shows the registration
            // error message and title.
            await HandleException(ex,
                StringResources.ErrorResources.RegisterGeneralMessage,
                StringResources.ErrorResources.RegisterErrorTitle,
                false);
        }
        finally
        {
            // Clears the busy flag on every exit path, including exceptions.
            IsBusy = false;
        }
    }

    /// <summary>
    /// Both appearance hooks delegate to NotImplmented.
    /// </summary>
    internal override Task OnAppearing() => NotImplmented();
    internal override Task OnDisappearing() => NotImplmented();
}
