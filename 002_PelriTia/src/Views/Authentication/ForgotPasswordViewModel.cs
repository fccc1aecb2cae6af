/*
 * Sends a password-reset request for the entered email address and, on success, shows a toast and
 * goes to the home route; failures go to the shared exception handler. A busy flag guards the
 * whole flow, so repeated taps during a request are ignored.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using PelriTia.Helpers;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using System;
using System.Threading.Tasks;


namespace PelriTia.Views.Authentication;

public partial class ForgotPasswordViewModel : AuthenticationViewModel

{
    [ObservableProperty] private string _username;
    public ForgotPasswordViewModel(IServiceProvider serviceProvider, IFirebaseConfigService configService) : base(serviceProvider, configService)
    { 
    }

    /// <summary>
    /// Runs the base step first, then acts only if Username is a non-empty, valid email; otherwise
    /// it returns with no request and no message.
    /// </summary>
    protected override async Task NextCommandAsync()
    {
        if (IsBusy)
            return;
        await base.NextCommandAsync();
        if (!string.IsNullOrEmpty(Username)&& StringHelper.IsEmailValid(Username))
        {
            IsBusy = true;
            try
            {
                // The redirect link is the "url_portal" configuration string with
                // "/app/reset-password" appended.
                await authenticationService.ForgotPassword(new ForgotPasswordInputModel { Email = Username, RedirectUrl = _configService.GetString(key: "url_portal") + "/app/reset-password" });
                var toast = Toast.Make(ErrorResources.PasswordSentTitle, ToastDuration.Long, 14);
                await toast.Show();
                await navigationService.GoToAsync("///Home", true);
            }
            catch (Exception ex)
            {
                await HandleException(e: ex, message: ErrorResources.CannotSentForm, title: ErrorResources.Error);
            }
            finally
            {
                // Cleared in finally so the command works again after either success or failure.
                IsBusy = false;
            }
        }

    }
}
