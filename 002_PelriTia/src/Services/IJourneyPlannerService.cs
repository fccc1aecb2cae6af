/*
 * Journey-planning contract: autocomplete place queries within a session, request directions for a
 * date, time and routing preference, keep favourite predictions, and expose the user's location
 * and directions results.
 */
using PelriTia.Models;

namespace PelriTia.Services;

public interface IJourneyPlannerService
{
    string UserLocation { get; }
    DirectionsRequestRespModel Results { get; set; }

    Task AddFav(Prediction item);
    Task<List<Prediction>> GetFav();
    Task<AutocompleteRequestRespModel> AutoCompleteAsync(string query, string session);
    Task<DirectionsRequestRespModel> RequestDirections(string origin, string destination, DateTime date, TimeSpan time, string departArrival, string transitRoutingPreference);
    Task SetUserLocation();
}
