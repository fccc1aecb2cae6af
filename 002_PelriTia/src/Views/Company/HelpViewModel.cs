/*
 * Support form. Its issue list pairs each HelpIssue code with a localized label. Each time the
 * page appears, the current user and login state are read from the authentication service, and the
 * contact fields are prefilled from that user. NextCommand validates the form, sends a support
 * request, shows a success snackbar and then resets the form.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using PelriTia.Helpers;
using PelriTia.Models;
using static PelriTia.Models.WeakReferenceMessages;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using CommunityToolkit.Maui.Alerts;

namespace PelriTia.Views.Company;

public partial class HelpViewModel : BaseViewModel
{
    /// <summary>
    /// Item1 of each entry is sent as EnquiryTypeCode and Item2 as EnquiryType.
    /// </summary>
    [ObservableProperty] public List<Tuple<HelpIssue, string>> issues;
    /// <summary>
    /// The entry the user picked. It stays null until a choice is made, and while it is null
    /// submission is blocked.
    /// </summary>
    [ObservableProperty] public Tuple<HelpIssue, string> reason;


    [ObservableProperty] public string message;
    [ObservableProperty] public bool isLoggedOut;
    [ObservableProperty] public string firstName;
    [ObservableProperty] public string lastName;
    [ObservableProperty] public string email;
    [ObservableProperty] public string username;
    [ObservableProperty] public string mobileNumber;
    /// <summary>
    /// Cached in OnAppearing. It is null when no user is available, in which case prefilled fields
    /// stay empty and UserId is sent as null.
    /// </summary>
    UserModel user;


    /// <summary>
    /// Initializes a new instance of the <see cref="HelpViewModel"/> class.
    /// </summary>
    public HelpViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        // The order of this list is the order in which the options are offered.
        Issues = new List<Tuple<HelpIssue, string>>
        {
            Tuple.Create(HelpIssue.App, AppResources.SelectIssueApp),
            Tuple.Create(HelpIssue.Vehicle, AppResources.SelectIssueVehicle),
            Tuple.Create(HelpIssue.Booking, AppResources.SelectIssueBooking),
            Tuple.Create(HelpIssue.LostProperty, AppResources.SelectIssueLostProperty),
            Tuple.Create(HelpIssue.Registering, AppResources.SelectIssueRegistering),
            Tuple.Create(HelpIssue.Payment, AppResources.SelectIssuePayment),
            Tuple.Create(HelpIssue.RequestNewTicket, AppResources.SelectIssueRequestNewTicket),
            Tuple.Create(HelpIssue.DeleteAccount, AppResources.SelectIssueDeleteAccount),
            Tuple.Create(HelpIssue.Other, AppResources.SelectIssueOther)
        };

        NextCommand = new AsyncRelayCommand(NextCommandAsync);
    }

    /// <summary>
    /// Refills the identity fields from the cached user and clears only Message. After a successful
    /// send the contact details remain and the message box is empty. With no user, all of those
    /// fields become null.
    /// </summary>
    void ResetForm()
    {
        Username = user?.Username;
        Email = user?.Email;
        FirstName = user?.FirstName;
        LastName = user?.LastName;
        MobileNumber = user?.MobileNumber;
        Message = string.Empty;
    }

    async Task NextCommandAsync()
    {
        // Sent before validation, so the keyboard also hides when the form is rejected.
        WeakReferenceMessenger.Default.Send(new HideKeyboardMessage());

        // Username must be a valid email because it is sent as EmailAddress. LastName and
        // MobileNumber are not checked here.
        if (IsBusy || string.IsNullOrEmpty(Username) || !StringHelper.IsEmailValid(Username) || Reason == null ||
            string.IsNullOrEmpty(FirstName) ||
            string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(Message))
        {
            await DisplayErrorMessage("Form incomplete", "Please fill out the form", "ok");
            return;
        }

        try
        {
            // While the request is pending, the IsBusy check above turns away repeated taps.
            IsBusy = true;
            await dataManagementService.SupportRequestAsync(new SupportInputModel
            {
                Message = Message,
                EmailAddress = Username,
                EnquiryTypeCode = Reason.Item1,
                EnquiryType = Reason.Item2,
                FirstName = FirstName,
                LastName = LastName,
                MobileNumber = MobileNumber,
                UserId = user?.Id
            });

            // The snackbar and the reset run only if the request completed without throwing.
            await Snackbar.Make(AppResources.YourMessageSentSuccess,
                null,
                "OK",
                TimeSpan.FromSeconds(10),
                StyleService.SnackbarSuccess()).Show();

            ResetForm();
        }
        catch (Exception e)
        {
            // On failure the form is not reset, so the user can correct it and resend.
            await HandleException(e, ErrorResources.CannotSentForm, ErrorResources.SendingError, false);
        }
        finally
        {
            IsBusy = false;
        }
    }

    internal override async Task OnAppearing()
    {
        _ = Task.Run(() =>
        {
            // Read on every appearance, so logging in or out elsewhere is reflected the next time
            // the page appears.
            user = authenticationService.User;
            IsLoggedOut = !authenticationService.IsLoggedIn;
            ResetForm();
        });
    }

    internal override Task OnDisappearing()
    {
        return NotImplmented();
    }

    public IAsyncRelayCommand NextCommand { get; }
}
