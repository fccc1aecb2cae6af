/*
 * Loads and saves the user's marketing preferences. MarketingPreferencesFormModel mirrors the
 * stored model with News, Promotions and an Over16 flag, and converts in both directions. The view
 * model fetches preferences in the background on appearing. ProceedCommand saves them, shows a
 * snackbar and sets AnimateSuccess; AnimationCompletedCommand then clears that flag and navigates
 * back. Loading and saving share IsBusy, so either one returns early while the other runs.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Helpers;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.Services;

namespace PelriTia.Views.Account;

public partial class MarketingPreferencesFormModel : FormValidation
{
    [ObservableProperty]
    private bool news;

    [ObservableProperty]
    private bool promotions;

    [ObservableProperty]
    private bool over16;

    public MarketingPreferencesFormModel()
    {
        ValidateAllProperties(); 
    }

    partial void OnOver16Changed(bool value)
    {
        // Clearing Over16 switches off both subscriptions, so News or Promotions cannot stay on
        // without the age confirmation.
        if (!value)
        {
            News = false;
            Promotions = false;
        }
    }

    internal MarketingPreferencesModel ToModel() => 
        new() {Over16 = Over16, News = News, Promotions = Promotions};

    /// <summary>
    /// Over16 is inferred rather than read: with News false and Promotions true it becomes true,
    /// and with both false it becomes false.
    /// </summary>
    internal static MarketingPreferencesFormModel Convert(MarketingPreferencesModel x) => 
        new() {Over16 = x.News || x.Promotions, News = x.News, Promotions = x.Promotions};
}

public partial class MarketingPreferencesViewModel : BaseViewModel
{
    [ObservableProperty]
    private MarketingPreferencesFormModel marketingPreferences = new();

    public IAsyncRelayCommand ProceedCommand { get; }

    [ObservableProperty] 
    private bool animateSuccess;

    public IAsyncRelayCommand AnimationCompletedCommand { get; }

    public MarketingPreferencesViewModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
        ProceedCommand = new AsyncRelayCommand(ProceedCommandAsync);
        AnimationCompletedCommand = new AsyncRelayCommand(AnimationCompletedCommandAsync);
    }

    private async Task AnimationCompletedCommandAsync()
    {
        AnimateSuccess = false;
        // AnimateSuccess is cleared first so the success animation does not replay when the screen
        // is shown again.
        await navigationService.GoBackAsync();
    }

    private async Task ProceedCommandAsync()
    {
        try
        {
            if(IsBusy)
                return;

            IsBusy = true;

            await dataManagementService.SaveMarketingPreferencesAsync(MarketingPreferences.ToModel());

            var snackbar = Snackbar.Make(AppResources.Saved, duration: TimeSpan.FromSeconds(2), visualOptions: StyleService.SnackbarSuccess());
            await snackbar.Show();

            // Set only after the save and snackbar both succeed.
            AnimateSuccess = true;
        }
        catch (Exception e)
        {
            // The handler is not awaited. AnimateSuccess stays false, so a failed save does not
            // lead back to the previous screen.
            _ = HandleException(e, ErrorResources.CannotSentSubscriptions, AppResources.Subscriptions, false);
        }
        finally
        {
            IsBusy = false;
        }
    }

    internal override async Task OnAppearing()
    {
        // (non-awaited async method to populate profile data)
        Task.Run(() => { GetPreferences(); });
    }

    private async Task GetPreferences()
    {
        try
        {
            if(IsBusy)
                return;

            IsBusy = true;

            // Replaces the whole form object rather than copying fields, so bindings see a single
            // change to MarketingPreferences.
            MarketingPreferences = MarketingPreferencesFormModel.Convert(await dataManagementService.GetMarketingPreferencesAsync());
        }
        catch (Exception e)
        {
            // Network failures (HttpRequestException) get a retry hint, and any other error
            // suggests logging in.
            var hint = e is HttpRequestException ? ErrorResources.PleaseTry : ErrorResources.CannotGetPreferencesLogIn;
            _ = HandleException(e, hint, ErrorResources.YourSubscriptions, false);
        }
        finally
        {
            IsBusy = false;
            // Also clears IsRefreshing whether the load succeeded or failed.
            IsRefreshing = false;
        }
    }

    internal override Task OnDisappearing()
    {
        return Task.CompletedTask;
    }
}
