/*
 * Wraps a StopItem with two bindable async commands and an observable favourite flag. The
 * constructor copies the base stop's fields, resolves the navigation and favourites services from
 * the service provider, and reads the favourites list once to set IsFavourite.
 * ToggleFavouriteCommand runs on the main thread and branches on IsFavourite to add or remove the
 * stop's AtcoCode through the favourites service, then shows a five-second success snackbar.
 * SelectedStopCommand navigates to the departures route, passing AtcoCode as a parameter.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using PelriTia.Services;
using Microsoft.Extensions.DependencyInjection;
using MibeNo;

namespace PelriTia.Models;

[ObservableObject]
public partial class RichStopItem : StopItem
{
    private INavigationService _navigationService;
    private IFavouritesService _favouritesService;

    public IAsyncRelayCommand ToggleFavouriteCommand { get; }
    public IAsyncRelayCommand SelectedStopCommand { get; }

    /// <summary>
    /// The ObservableProperty source generator turns this field into the public IsFavourite
    /// property, which raises change notifications when set.
    /// </summary>
    [ObservableProperty]
    private bool isFavourite; 

    private bool IsBusy;

    public RichStopItem(IServiceProvider serviceProvider, StopItem x)
    {
        _navigationService = serviceProvider.GetRequiredService<INavigationService>();
        _favouritesService = serviceProvider.GetRequiredService<IFavouritesService>();

        Id = x.Id;
        Name = x.Name;
        Location = x.Location;
        Bearing = x.Bearing; 
        Indicator = x.Indicator;
        LocalityIndicatorOrBearing = x.LocalityIndicatorOrBearing;
        Locality = x.Locality;
        StopType = x.StopType;
        BusStopType = x.BusStopType;
        TimingStatus = x.TimingStatus;
        ToggleFavouriteCommand = new AsyncRelayCommand(ToggleFavouriteCommandAsync);
        SelectedStopCommand = new AsyncRelayCommand(SelectedStopCommandAsync);

        // Stops() may return null; the null-conditional and ?? false treat that as not a
        // favourite. This is read once here, so later changes made elsewhere are not reflected.
        IsFavourite = _favouritesService.Stops()?.Contains(AtcoCode) ?? false;
    }

    async Task SelectedStopCommandAsync()
    {
        // The route name and the "AtcoCode" key are passed to the navigation service exactly as
        // written.
        await _navigationService.GoToAsync("BusStopDeparturesAll", new Dictionary<string, object>() { { "AtcoCode", AtcoCode } });
    }

    async Task ToggleFavouriteCommandAsync()
    {
        // The whole toggle, including the snackbar, is marshalled onto the main thread, and the
        // awaited task completes only after the inner branch finishes.
        await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(async () =>
        {
            if (IsFavourite)
            {
                await UnFavouriteAsync();
            }
            else await FavouriteAsync();
        });
    }


    async Task FavouriteAsync()
    {
        // The service is updated before the flag, so if AddStop throws, IsFavourite stays false
        // and no snackbar appears.
        _favouritesService.AddStop(AtcoCode);
        IsFavourite = true;
        var snackbar = CommunityToolkit.Maui.Alerts.Snackbar.Make(Resources.StringResources.AppResources.AddedToFavourites,
            duration: TimeSpan.FromSeconds(5), visualOptions: StyleService.SnackbarSuccess());
        await snackbar.Show();
    }

    async Task UnFavouriteAsync()
    {
        // This mirrors FavouriteAsync: the service is changed first, and the flag is cleared only
        // after RemoveStop returns.
        _favouritesService.RemoveStop(AtcoCode);
        IsFavourite = false;
        var snackbar = CommunityToolkit.Maui.Alerts.Snackbar.Make(Resources.StringResources.AppResources.RemovedToFavourites,
            duration: TimeSpan.FromSeconds(5), visualOptions: StyleService.SnackbarSuccess());

        await snackbar.Show();
    }
}
