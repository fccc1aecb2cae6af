/*
 * Backs a popup where the user takes or picks a photo, previews it and uploads it as their profile
 * image. Take and Choose first request the platform's permissions and then open the camera or the
 * gallery picker. The picked file is opened twice: one stream feeds the preview and the other
 * waits in StreamToUpload. Confirm resizes that stream, sends it through the shared authentication
 * service and closes the popup. CanUpload goes true after a successful pick and is reset after
 * every confirm attempt.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Helpers;
using PelriTia.Models;
using PelriTia.Platforms.Android;
using PelriTia.Resources.StringResources;
using PelriTia.Services;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;

namespace PelriTia.Views.Account;

public partial class UploadPhotoViewModel : BaseViewModel, IQueryAttributable
{
    private IPermisssionsService _permisssionsService;

    /// <summary>
    /// Set from the navigation query or from a picked photo.
    /// </summary>
    [ObservableProperty]
    public ImageSource streamToPreview;

    [ObservableProperty]
    public bool canUpload;

    /// <summary>
    /// Kept apart from the preview stream so the upload reads from its own position. Confirm does
    /// nothing while this is null.
    /// </summary>
    public Stream StreamToUpload { get; set; }

    public IAsyncRelayCommand ChoosePhotoCommand { get;}

    public IAsyncRelayCommand TakePhotoCommand { get; }

    public IAsyncRelayCommand ConfirmCommand { get; }

    public IAsyncRelayCommand CloseCommand { get; }

    public UploadPhotoViewModel(IServiceProvider serviceProvider,
        IPermisssionsService permisssionsService) : base(serviceProvider)
    {
        _permisssionsService = permisssionsService;
        ChoosePhotoCommand = new AsyncRelayCommand(ChoosePhotoCommandAsync);
        TakePhotoCommand = new AsyncRelayCommand(TakePhotoCommandAsync);
        ConfirmCommand = new AsyncRelayCommand(ConfirmCommandAsync);
        // popupService and authenticationService are used here and in Confirm but are not declared
        // in this class.
        CloseCommand = new AsyncRelayCommand(async () =>
            {
                await popupService.ClosePopupAsync(Shell.Current);
            });
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // The query value is read as a string and assigned to an ImageSource through MAUI's
        // implicit conversion from string.
        StreamToPreview = DictionaryHelper.GetValue<string>(query,"StreamToPreview");
    }

    private async Task TakePhotoCommandAsync()
    {
        List<Task<PermissionStatus>> Tasks = [];

        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            Tasks.Add(_permisssionsService.CheckAndRequestPermissionAsync<Permissions.Camera>(new Permissions.Camera()));
        }
        else if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            // Android below major version 13 also requests StorageWrite; from 13 on, only Camera
            // is requested. On other platforms the list stays empty, so WhenAll completes at once.
            if (DeviceInfo.Version.Major < 13)
            {
                Tasks.Add(_permisssionsService.CheckAndRequestPermissionAsync<Permissions.StorageWrite>(new Permissions.StorageWrite()));
            }
            Tasks.Add(_permisssionsService.CheckAndRequestPermissionAsync<Permissions.Camera>(new Permissions.Camera()));
        }

        // Waits for all permission requests, but their statuses are not checked before the camera
        // opens.
        await Task.WhenAll(Tasks);

        DisplayActionSheet(PhotoChoice.Take);
    }

    private async Task ChoosePhotoCommandAsync()
    {
        List<Task<PermissionStatus>> Tasks = [];

        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            Tasks.Add(_permisssionsService.CheckAndRequestPermissionAsync<Microsoft.Maui.ApplicationModel.Permissions.Photos>(new Microsoft.Maui.ApplicationModel.Permissions.Photos()));
        }
        else if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            // Android 13 and later use PickPhotoPermission, and older versions use StorageRead.
            if (DeviceInfo.Version.Major >= 13)
            {
                Tasks.Add(_permisssionsService.CheckAndRequestPermissionAsync<PickPhotoPermission>(new PickPhotoPermission()));
            }
            else
            {
                Tasks.Add(_permisssionsService.CheckAndRequestPermissionAsync<Permissions.StorageRead>(new Permissions.StorageRead()));
            }
        }

        await Task.WhenAll(Tasks);

        DisplayActionSheet(PhotoChoice.Choose);
    }

    /// <summary>
    /// Called by both photo commands. Exceptions from the picker are turned into error dialogs
    /// here, so they do not reach the commands.
    /// </summary>
    private async Task DisplayActionSheet(PhotoChoice action)
    {
        try
        {
            FileResult? pickedFile = null;

            if (action == PhotoChoice.Choose)
            {
                pickedFile = await MediaPicker.PickPhotoAsync();
            }
            else if (action == PhotoChoice.Take)
            {
                pickedFile = await MediaPicker.CapturePhotoAsync();
            }

            if (pickedFile is null)
            {
                // Thrown when the user dismisses the picker, so that the cancellation catch below
                // ends the method without a message.
                throw new OperationCanceledException();
            }

            // Two separate streams, because the preview factory and the later resize each read one
            // from the start.
            Stream? preview = await pickedFile.OpenReadAsync();
            StreamToUpload = await pickedFile.OpenReadAsync();
            
            if (preview is null)
            {
                return;
            }

            // The factory returns the same stream each time it is called, so the image source can
            // read it only once.
            StreamToPreview = ImageSource.FromStream(() => preview);
            CanUpload = true;
        }
        catch (FeatureNotSupportedException)
        {
            // Raised when the device cannot capture or pick photos, so the user is told there is
            // no camera.
            await DisplayErrorMessage(ErrorResources.NoCameraTitle, ErrorResources.NoCamera, "OK");
        }
        catch (PermissionException permissionEx)
        {
            await DisplayErrorMessage(ErrorResources.PermissionsNotGranted, $"{permissionEx.Message}. {ErrorResources.PleaseEnablePermissions}", "");
        }
        catch (OperationCanceledException)
        {
            return;
        }
        catch (Exception ex)
        {
            await DisplayErrorMessage(ErrorResources.Error, ex.Message, "");
        }
    }

    private async Task ConfirmCommandAsync()
    {
        if (StreamToUpload is null)
        {
            return;
        }

        try
        {
            IsBusy = true;
            // The stream is passed to the resize helper with 1000 and 1000 as bounds. The result
            // comes back as a base64 string in the update model.
            await authenticationService.UpdateUser(new UpdateUserModel()
                {
                    Image = await ImageHelper.GetResizedImageBase64(StreamToUpload, 1000, 1000)
                });
            await Toast.Make(ErrorResources.YourDetailsSaved, ToastDuration.Long).Show();
            await popupService.ClosePopupAsync(Shell.Current);
        }
        catch(Exception ex)
        {
            await HandleException(ex, ErrorResources.CannotUpdateDetailsLogIn, ErrorResources.UpdateDetailsTitle, false);
        }
        finally
        {
            // Runs after success or failure, so the busy state clears and Confirm's binding target
            // is disabled until another photo is picked.
            IsBusy = false;
            CanUpload = false;
        }
    }

    /// <summary>
    /// The popup needs no work when it appears or disappears.
    /// </summary>
    internal override Task OnAppearing() => Task.CompletedTask;
    internal override Task OnDisappearing() => Task.CompletedTask;
}
