/*
 * Completes a password reset. The user id and token arrive as navigation query values, the user
 * enters a new password twice, and the command sends all three to the authentication service. On
 * success it shows a snackbar, returns to the navigation root and then runs the authenticate
 * command; on failure it hands the exception to the shared handler. The busy flag blocks
 * overlapping submissions.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace PelriTia.Views.Authentication;

public partial class ResetPasswordViewModel : AuthenticationViewModel, IQueryAttributable
{
    [ObservableProperty] private string _password;
    [ObservableProperty] private string _confirmPassword;
    [ObservableProperty] private string _token;
    [ObservableProperty] private string _userId;
    [ObservableProperty] private bool _isPassword = true;
    public ResetPasswordViewModel(IServiceProvider serviceProvider, IFirebaseConfigService configService) : base(serviceProvider, configService)
    {
           
    }

    protected override async Task NextCommandAsync()
    {
        if (IsBusy)
            return;
        // An empty password, or one that differs from its confirmation, sends nothing and leaves the screen as it is.
        if (!string.IsNullOrEmpty(Password) && Password == ConfirmPassword)
        {
            IsBusy = true;
            try
            {
                await authenticationService.ResetPasswordAsync(token: Token, userId: UserId, newPassword: Password);
                var toast = Snackbar.Make(text: AppResources.Success, duration: TimeSpan.FromSeconds(value: 10),
                    visualOptions: StyleService.SnackbarSuccess(),actionButtonText: "OK");
                // The snackbar is not awaited, so navigation starts while it is still showing.
                _ = toast.Show();
                await navigationService.GoToRootAsync(animate: true);
                await navigationService.AuthenticateCommand.ExecuteAsync(null);
            }
            catch (Exception ex)
            {
                await HandleException(e: ex, message: ErrorResources.PasswordNotChangedMessage, title: ErrorResources.PasswordTitle);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }

    /// <summary>
    /// Both "userId" and "token" must be present; if either is missing, neither property changes.
    /// Each value is cast to string, so a non-string value throws here.
    /// </summary>
    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue(key: "userId", value: out object userId) &&
            query.TryGetValue(key: "token", value: out object token))
        {
            Token = (string)token;
            UserId = (string)userId;
        }
    }

    /// <summary>
    /// Each read of this property builds a new command, and running it flips IsPassword, which
    /// starts as true.
    /// </summary>
    public IRelayCommand ToggleIsPassword => new RelayCommand(execute: () =>
    {
        IsPassword = !IsPassword;
    });
}
