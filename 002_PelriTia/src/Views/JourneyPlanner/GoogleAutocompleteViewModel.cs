/*
 * Drives a place-search popup. Typed text goes to the journey planner service's autocomplete along
 * with a per-instance session value, and the results are merged with the stored favourites into
 * groups keyed by isFav for display. Choosing a prediction or the current location closes the
 * popup through the popup service, with that prediction as its result. A chosen prediction is also
 * handed to AddFav. Until a search runs, the list holds only the favourites, which start loading
 * when the view model is built.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Maui;
using PelriTia.Models;
using PelriTia.Services;
using SkiaSharp;
using MibeNo;
using Microsoft.Extensions.Caching.Memory;

namespace PelriTia.Views.JourneyPlanner;

public partial class GoogleAutocompleteViewModel : ObservableObject
{

    IJourneyPlannerService _journeyPlannerService;
    IPopupService popupService;

    [ObservableProperty]
    public string query;

    [ObservableProperty]
    private bool isAutocompleting;

    public IAsyncRelayCommand CloseCommand { get; }
    public IAsyncRelayCommand<Prediction> ItemSelectedCommand { get; }
    public IAsyncRelayCommand<string> SearchCommand { get; }
    public IAsyncRelayCommand UseCurrentLocationCommand { get; }

    public string Session { get; private set; }

    [ObservableProperty]
    private List<IGrouping<bool, Prediction>> filteredItems = new List<IGrouping<bool, Prediction>>();

    public GoogleAutocompleteViewModel(IJourneyPlannerService journeyPlannerService, IPopupService _popupService)
    {
        _journeyPlannerService = journeyPlannerService;
        popupService = _popupService;
        // One GUID per popup instance, sent with every autocomplete query so that all searches
        // made in it share the same session.
        Session = Guid.NewGuid().ToString();

        CloseCommand = new AsyncRelayCommand(async () => await popupService.ClosePopupAsync(Shell.Current));
        ItemSelectedCommand = new AsyncRelayCommand<Prediction>(ItemSelectedCommandAsync);
        SearchCommand = new AsyncRelayCommand<string>(x => SearchingCommandAsync(x));
        UseCurrentLocationCommand = new AsyncRelayCommand(UseCurrentLocationCommandAsync);
        // Not awaited, so the constructor returns at once and FilteredItems fills in when the
        // favourites arrive.
        SetFavs();
    }

    private async Task UseCurrentLocationCommandAsync()
    {
        // Asks the service for a location only when none is cached; if it still has none
        // afterwards, the popup stays open and nothing is returned.
        if (_journeyPlannerService.UserLocation == null)
        {
            await _journeyPlannerService.SetUserLocation();
            if (_journeyPlannerService.UserLocation == null)
                return;
        }

        await popupService.ClosePopupAsync(Shell.Current, new Prediction() {latLng = _journeyPlannerService.UserLocation, description = "My location" });
    }

    private async Task SetFavs()
    {
        var favs = await _journeyPlannerService.GetFav();
        FilteredItems = favs.GroupBy(x => x.isFav).ToList();
    }
    private async Task SearchingCommandAsync(string query)
    {
        if (string.IsNullOrEmpty(query))
        {
            return;
        }
        IsAutocompleting = true;
        try
        {
            var response = await _journeyPlannerService.AutoCompleteAsync(query, Session);
            var favs = await _journeyPlannerService.GetFav();

            // Favourites are concatenated first, and GroupBy keeps groups in the order their key
            // first appears, so the first favourite's group leads whenever any favourites exist.
            FilteredItems = favs.Concat(response.predictions).GroupBy(x => x.isFav).ToList();
        }
        catch (Exception)
        {
        }
        finally
        {
            // Runs on success and on failure, so the busy flag never stays set after a search.
            IsAutocompleting = false;
        }
           
    }
    private async Task ItemSelectedCommandAsync(Prediction Item)
    {
        if (Item == null)
            return;

        await popupService.ClosePopupAsync(Shell.Current, Item);
        _journeyPlannerService.AddFav(Item);
    }

}
