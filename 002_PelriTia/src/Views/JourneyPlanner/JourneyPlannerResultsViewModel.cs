/*
 * Lists the routes the journey planner service already holds for the entered origin and
 * destination. Origin and Destination arrive as navigation parameters, and the routes are read
 * from the service each time the page appears. Picking a route navigates to the detail page with
 * that route under the "Detail" key.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Models;
using PelriTia.Services;

namespace PelriTia.Views.JourneyPlanner;

public partial class JourneyPlannerResultsViewModel : BaseViewModel, IQueryAttributable
{

    IJourneyPlannerService _journeyPlannerService;

    [ObservableProperty]
    string origin;

    [ObservableProperty]
    string destination;

    [ObservableProperty]
    DirectionsRequestRespModel results;

    public IAsyncRelayCommand<Route> ItemSelectedCommand { get; }

    public JourneyPlannerResultsViewModel(IServiceProvider serviceProvider, IJourneyPlannerService journeyPlannerService) : base(serviceProvider)
    {
        _journeyPlannerService = journeyPlannerService;
        ItemSelectedCommand = new AsyncRelayCommand<Route>(ItemSelectedCommandAsync);

    }

    private async Task ItemSelectedCommandAsync(Route route)
    {
        await navigationService.GoToAsync("JourneyPlanner_Results_Detail", new Dictionary<string, object> { { "Detail", route } });

    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Each key is optional; an absent one keeps its earlier value.
        if (query.TryGetValue("Origin", out var origin))
            Origin = (string)origin;
        if (query.TryGetValue("Destination", out var destination))
            Destination = (string)destination;
    }

    internal override async Task OnAppearing()
    {
        // Runs on a background task that OnAppearing does not await, so the page shows before
        // Results is set; the step flags are set before the assignment, so bindings already see
        // them on the first update.
        _ = Task.Run(() => {
            var results = _journeyPlannerService.Results;

            if (results.routes != null)
            {
                // Flags the last step of each leg, whose step chip then shows no arrow; assumes every route
                // has legs and every leg has at least one step.
                foreach (var r in results.routes)
                    foreach (var l in r.legs)
                        l.steps.Last().IsLast = true;
            }
            
            Results = results;
        });

      

    }
    internal override async Task OnDisappearing()
    {
    }

}
