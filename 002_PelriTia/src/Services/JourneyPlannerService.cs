/*
 * Wraps route and autocomplete lookups through an API service and keeps a small stored favourites
 * list. SetUserLocation stores the device position as a "lat,lng" string, and AutoCompleteAsync
 * later passes that string along with each query. RequestDirections fetches routes, tags each leg
 * with its departure date, then narrows the routes to the configured operators when that list is
 * non-empty. Favourites live in preferences under one key, capped at five, with the newest first.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Devices.Sensors;
using PelriTia.Helpers;
using PelriTia.Models;

namespace PelriTia.Services
{
    public partial class JourneyPlannerService : ObservableObject, IJourneyPlannerService
    {
        private IAPIService _apiService;
        private ILocationService _locationService;

        /// <summary>
        /// Observable, so bound views are notified when a new directions response is assigned here.
        /// </summary>
        [ObservableProperty] public DirectionsRequestRespModel results;
        /// <summary>
        /// Stays null until SetUserLocation runs, or when no location is available; autocomplete
        /// then gets a null location.
        /// </summary>
        [ObservableProperty] private string userLocation;
        public List<string> Operators { get; } = new();

        public JourneyPlannerService(IAPIService APIService, ILocationService locationService, IFirebaseConfigService configService)
        {
            _apiService = APIService;
            _locationService = locationService;
            // Falls back to an empty list when the config value is missing, which turns operator
            // filtering off.
            Operators = configService.Get<List<string>>(IFirebaseConfigService.journeyPlanner_operators) ?? new();
        }

        public async Task SetUserLocation()
        {
            Location? userLocation = await _locationService.GetLastLocationAsync();
            UserLocation = userLocation?.ToLatLngString();
        }

        public async Task<AutocompleteRequestRespModel> AutoCompleteAsync(string query, string session)
        {
            AutocompleteRequestRespModel result = new();

            // A null query also skips the call, because null?.Length > 2 is false; queries of two
            // characters or fewer return an empty model.
            if (query?.Length > 2)
            {
                result = await _apiService.GoogleAutoCompleteAsync(query, session, UserLocation);
            }
            return result;
        }

        public async Task<DirectionsRequestRespModel> RequestDirections(string origin, string destination, DateTime date, TimeSpan time, string departArrival, string transitRoutingPreference)
        {
            DirectionsRequestRespModel result = await _apiService.GoogleRequestDirectionsAsync(origin, destination, date, time, departArrival, transitRoutingPreference);
            var datedResult = AddLegDates(date, result);
            // An empty operator list means no filtering, so the dated response is returned as is.
            if (Operators != null && Operators.Count == 0)
            {
                return datedResult;
            }
            return (FilterOperators(Operators ?? new(), datedResult));
        }

        private static DirectionsRequestRespModel AddLegDates(DateTime date, DirectionsRequestRespModel response)
        {
            foreach (Route route in response.routes)
            {
                foreach (Leg leg in route.legs)
                {
                    if (leg.departure_time != null)
                    {
                        // departure_time.value is read as Unix seconds, so the date below is the
                        // UTC calendar date, not a local one.
                        var dt = DateTimeOffset.FromUnixTimeSeconds(leg.departure_time.value);
                        var utcDeparture = dt.DateTime;
                        leg.departure_date = utcDeparture.Date;
                        // Flags legs whose UTC departure falls on a different day from the
                        // requested date, e.g. a departure just past UTC midnight after a
                        // late-evening request.
                        leg.departure_date_is_different = utcDeparture.Date != date.Date;
                    }
                }
            }
            return response;
        }

        private static DirectionsRequestRespModel FilterOperators(List<string> FilterOperators, DirectionsRequestRespModel response)
        {
            var filteredRoutes = response.routes.Where(route =>
            {
                bool containsAnyOperator = false;
                foreach (Leg leg in route.legs)
                {
                    foreach (Step step in leg.steps)
                    {
                        // A route is kept if any transit step's agency name is in the list;
                        // walking steps have no transit_details and are skipped.
                        if (step.transit_details != null && FilterOperators.Contains(step.transit_details.line.agency.name))
                        {
                            containsAnyOperator = true;
                        }
                    }
                }
                return containsAnyOperator;
            }
            ).ToList();
            // If no route matches, the full response comes back unchanged and IsUnfiltered is left
            // as it was.
            if (!filteredRoutes.Any())
            {
                return response;
            }
            response.routes = filteredRoutes.ToArray();
            response.IsUnfiltered = false;
            return response;
        }

        public Task AddFav(Prediction item)
        {
            var current = StorageHelper.GetPreference<List<Prediction>>("FavPredictions") ?? new();
            // Duplicates are found by place_id; re-adding an existing favourite changes nothing,
            // including its position.
            if (!current.Any(x => x.place_id == item.place_id))
            {
                current.Insert(0, item);
                // With five saved and one new, the list holds six and RemoveRange(5, 1) drops the
                // oldest at the end.
                if (current.Count > 5)
                {
                    current.RemoveRange(5, current.Count - 5);
                }
                StorageHelper.SetPreference("FavPredictions", current);
            }
            return Task.CompletedTask;
        }

        public Task<List<Prediction>> GetFav()
        {
            var current = StorageHelper.GetPreference<List<Prediction>>("FavPredictions") ?? new();
            // Stored entries do not keep the flag, so it is set on each one after loading.
            current.ForEach(f =>
            {
                f.isFav = true;
            });
            return Task.FromResult(current.ToList());
        }
    }
}
