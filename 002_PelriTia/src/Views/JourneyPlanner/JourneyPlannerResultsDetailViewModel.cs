/*
 * Shows one route chosen on the results page. The route arrives as the "Detail" navigation
 * parameter and becomes the bound Route, and GoToUrlCommand passes any URL from the view to the
 * base class's navigation service.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Models;
using PelriTia.Services;

namespace PelriTia.Views.JourneyPlanner;

public partial class JourneyPlannerResultsDetailViewModel : BaseViewModel, IQueryAttributable
{

    IJourneyPlannerService _journeyPlannerService;

    [ObservableProperty]
    Route route;

    public IAsyncRelayCommand<String> GoToUrlCommand { get; }

    public JourneyPlannerResultsDetailViewModel(IServiceProvider serviceProvider, IJourneyPlannerService journeyPlannerService) : base(serviceProvider)
    {
        _journeyPlannerService = journeyPlannerService;
        GoToUrlCommand = new AsyncRelayCommand<String>(GoToUrlCommandAsync);
    }

    private async Task GoToUrlCommandAsync(string url)
    {
        await navigationService.GoToUrl(url);
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // A missing "Detail" key leaves Route unchanged; a value that is not a Route makes the
        // cast throw.
        if (query.TryGetValue("Detail", out var route))
            Route = (Route)route;

    }

    internal override async Task OnAppearing()
    {

      
    }

    internal override async Task OnDisappearing()
    {
    }

}
