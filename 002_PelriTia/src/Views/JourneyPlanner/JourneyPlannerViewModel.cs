using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using PelriTia.Services;

namespace PelriTia.Views.JourneyPlanner;

public partial class JourneyPlannerViewModel : BaseViewModel
{
    /// <summary>
    /// The trip form: places from the autocomplete popup, preferences, date and time; planning
    /// keeps the routes in the journey planner service and opens the results.
    /// </summary>
    IJourneyPlannerService _journeyPlannerService;

    [ObservableProperty]
    PlanJourneyFormViewModel form = new PlanJourneyFormViewModel();

    public IAsyncRelayCommand OpenPopupOriginCommand { get; }
    public IAsyncRelayCommand OpenPopupDestinationCommand { get; }
    public IAsyncRelayCommand SwitchOriginAndDestinationCommand { get; }
    public IAsyncRelayCommand<bool> SetTransitRoutingPreferenceValueCommand { get; }
    public IAsyncRelayCommand<bool> SetDepartArrivalValueCommand { get; }
    public IAsyncRelayCommand PlanJourneyCommand { get; }

    public JourneyPlannerViewModel(IServiceProvider serviceProvider, IJourneyPlannerService journeyPlannerService) : base(serviceProvider)
    {
        _journeyPlannerService = journeyPlannerService;
        OpenPopupOriginCommand = new AsyncRelayCommand(OpenPopupOriginCommandAsync);
        OpenPopupDestinationCommand = new AsyncRelayCommand(OpenPopupDestinationCommandAsync);
        SwitchOriginAndDestinationCommand = new AsyncRelayCommand(SwitchOriginAndDestinationCommandAsync);
        SetTransitRoutingPreferenceValueCommand = new AsyncRelayCommand<bool>(async x => Form.TransitRoutingPreferenceValue = x);
        SetDepartArrivalValueCommand = new AsyncRelayCommand<bool>(async x => Form.DepartArrivalValue = x);
        PlanJourneyCommand = new AsyncRelayCommand(PlanJourneyCommandAsync);
    }

    /// <summary>
    /// Null when the popup is closed without a choice.
    /// </summary>
    async Task<Prediction?> ChoosePlaceAsync()
    {
        return (await popupService.ShowPopupAsync<GoogleAutocompleteViewModel, Prediction>(Shell.Current, IStyleService.DefaultPopupOptions)).Result;
    }

    async Task OpenPopupOriginCommandAsync()
    {
        var result = await ChoosePlaceAsync();
        if (result != null)
            Form.Origin = result;
    }

    async Task OpenPopupDestinationCommandAsync()
    {
        var result = await ChoosePlaceAsync();
        if (result != null)
            Form.Destination = result;
    }

    async Task SwitchOriginAndDestinationCommandAsync()
    {
        var originalOrigin = Form.Origin;
        Form.Origin = Form.Destination;
        Form.Destination = originalOrigin;
    }

    async Task PlanJourneyCommandAsync()
    {
        try
        {
            // Repeated taps while a search is running are ignored.
            if (IsBusy)
                return;

            IsBusy = true;

            // Throws ValidationException when a place is missing, so no search is made.
            Form.ValidateOrThrow();

            _journeyPlannerService.Results = await _journeyPlannerService.RequestDirections(
                ToDirectionsPlace(Form.Origin), ToDirectionsPlace(Form.Destination),
                Form.Date, Form.Time, Form.DepartArrival, Form.TransitRoutingPreference);

            await navigationService.GoToAsync("JourneyPlanner_Results", new Dictionary<string, object>
            {
                { "Origin", Form.Origin.description },
                { "Destination", Form.Destination.description }
            });
        }
        catch (ValidationException ex)
        {
            this.HandleValidationException(ex);
        }
        catch (Exception ex)
        {
            this.HandleException(ex, "", ErrorResources.Error, false);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// "My location" carries its coordinates; a searched or recent place is sent by its place id.
    /// </summary>
    static string ToDirectionsPlace(Prediction place)
    {
        return place.latLng ?? $"place_id:{place.place_id}";
    }

    internal override async Task OnAppearing()
    {
        // The page appears again after each popup and on the way back from the results, so the
        // chosen date and time are only set to now while they lie in the past. The minimum date
        // comes after, as the date picker raises an earlier date to it.
        if (Form.Date < DateTime.Today)
        {
            Form.Date = DateTime.Today;
            Form.Time = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 0);
        }
        Form.MinDate = DateTime.Today;
    }

    internal override async Task OnDisappearing()
    {
    }
}
