/*
 * Handles an account deletion request by sending a support enquiry of type DeleteAccount, filled
 * from the signed-in user, through dataManagementService. Nothing is deleted here. On success a
 * ten-second success snackbar is shown, and any failure goes to HandleException with the
 * send-error texts.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.Services;

namespace PelriTia.Views.Account;

public partial class DeleteAccountViewModel : BaseViewModel
{
    public DeleteAccountViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        ConfirmDeleteCommand = new AsyncRelayCommand(ConfirmDeleteCommandAsync);
    }

    private async Task ConfirmDeleteCommandAsync()
    {
        try
        {
            IsBusy = true;
            // Pairs the enquiry code with its display text; Item1 and Item2 fill EnquiryTypeCode
            // and EnquiryType below.
            var issue = Tuple.Create(HelpIssue.DeleteAccount, AppResources.SelectIssueDeleteAccount);
            var user = authenticationService.User;
            // With no signed-in user nothing is sent and no message is shown, but the finally
            // block still clears IsBusy.
            if(user is null)
                return;

            var model = new SupportInputModel();
            model.Message = AppResources.DeleteAccountEmailMessage;
            model.EnquiryTypeCode = issue.Item1;
            model.EnquiryType = issue.Item2;
            model.UserId = user.Id;
            model.EmailAddress = user.Email;
            model.FirstName = user.FirstName;
            model.LastName = user.LastName;
            model.MobileNumber = user.TelephoneNumber;

            // The snackbar below appears only after this request completes without throwing.
            await dataManagementService.SupportRequestAsync(model);

            var snackbar = Snackbar.Make(AppResources.AccountDeletionRequestSuccess, duration: TimeSpan.FromSeconds(10), visualOptions: StyleService.SnackbarSuccess());

            await snackbar.Show();

        }
        catch (Exception e)
        {
            await HandleException(e, ErrorResources.CannotSentForm, ErrorResources.SendingError, false);
        }
        finally
        {
            IsBusy = false;
        }
    }

    public IAsyncRelayCommand ConfirmDeleteCommand { get; }

    internal override Task OnAppearing()
    {
        return Task.CompletedTask;
    }

    internal override Task OnDisappearing()
    {
        return Task.CompletedTask;
    }
}
