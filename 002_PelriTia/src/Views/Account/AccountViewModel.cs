/*
 * Backs the account profile screen. ProfileFormViewModel holds the editable, attribute-validated
 * fields, and AccountViewModel fills them from authenticationService.User and sends changes back.
 * On appearing, the form is filled in the background. The update command validates the form, sends
 * an UpdateUserModel, then refills the form from the user so it shows what was stored. The photo
 * command opens an upload popup and refills the form once the popup closes.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Helpers;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using PelriTia.Views.Account;

// ReSharper disable once CheckNamespace
namespace PelriTia.Views.Account;

public partial class ProfileFormViewModel : FormValidation
{
    [ObservableProperty]
    private string image;

    [ObservableProperty]
    private string username;

    [ObservableProperty]
    [Required]
    [MinLength(2)]
    private string firstname;

    [ObservableProperty]
    [Required]
    [MinLength(2)]
    private string lastname;

    [ObservableProperty]
    [Required]
    [EmailAddress]
    public string emailAddress;

    [ObservableProperty]
    [RegularExpression("^\\+?\\d*$")]
    private string telephoneNumber;

    [ObservableProperty]
    [RegularExpression("^\\+?\\d*$")]
    private string mobileNumber;

    public ProfileFormViewModel()
    {
        // Runs the attribute checks once at construction, so required fields start out with errors
        // until they are filled.
        ValidateAllProperties();
    }
}

public partial class AccountViewModel : BaseViewModel
{
    public AccountViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        UpdateCommand = new AsyncRelayCommand(UpdateCommandAsync);
        UpdatePhotoCommand = new AsyncRelayCommand(UpdatePhotoCommandAsync);
    }    

    /// <summary>
    ///     Populate the view
    /// </summary>
    private async Task SetViewModelData()
    {
        var user = authenticationService.User;
        // With no signed-in user the form keeps whatever values it already had.
        if (user is not null)
        {
            Form.Firstname = user.FirstName;
            Form.Lastname = user.LastName;
            Form.Username = user.Username;
            Form.EmailAddress = user.Email;
            Form.TelephoneNumber = user.TelephoneNumber;
            Form.MobileNumber = user.MobileNumber;

            // A null or empty image falls back to the "avatar" resource name; otherwise the stored
            // image name goes through ImageHelper.WebImage.
            Form.Image = !string.IsNullOrEmpty(user.Image) ? ImageHelper.WebImage(user.Image) : "avatar";
        }
    }

    [ObservableProperty]
    private ProfileFormViewModel form = new();

    internal override async Task OnAppearing()
    {
        // (non-awaited async method to get profile data)
        Task.Run(() => { SetViewModelData(); });
    }    

    internal override Task OnDisappearing()
    {
        return Task.CompletedTask;
    }

    private async Task UpdatePhotoCommandAsync()
    {
        // The popup is shown only when authentication can be ensured; otherwise the command does
        // nothing.
        if (await authenticationService.EnsureIsAuthenticatedAsync())
        {
            // load popup
            await popupService.ShowPopupAsync<UploadPhotoViewModel>(Shell.Current,
                options: IStyleService.DefaultPopupOptions,
                shellParameters: new Dictionary<string, object>
                {
                    { "StreamToPreview", Form.Image }
                });

            // Refills the form after the popup closes so a newly uploaded image appears; this call
            // is not awaited.
            _ = SetViewModelData();
        }
    }

    public IAsyncRelayCommand UpdateCommand { get; }
    public IAsyncRelayCommand UpdatePhotoCommand { get; }

    private async Task UpdateCommandAsync()
    {
        try
        {            
            // Stops a second run, for example from a repeated tap while a save is still in
            // progress.
            if (IsBusy)
                return;            

            IsBusy = true;

            // A failing field throws ValidationException, which goes to the dedicated handler
            // below rather than to the general one.
            Form.ValidateOrThrow();

            // Only the five editable fields are sent; Username and Image are not part of the
            // update.
            var userModel = new UpdateUserModel
            {
                FirstName = Form.Firstname,
                LastName = Form.Lastname,
                Email = Form.EmailAddress,
                TelephoneNumber = Form.TelephoneNumber,
                MobileNumber = Form.MobileNumber,
            };
            
            await authenticationService.UpdateUser(userModel);

            await SetViewModelData();

            await Toast.Make(ErrorResources.YourDetailsSaved, ToastDuration.Long, 14).Show();
        }
        catch (ValidationException ve)
        {      
            await HandleValidationException(ve);
        }
        catch (Exception e)
        {
            await HandleException(e, ErrorResources.CannotUpdateDetailsLogIn, ErrorResources.UpdateDetailsTitle, false);

        }
        finally
        {
            // Runs in finally so the command can run again after both success and failure.
            IsBusy = false;
        }
    }
}
