/*
 * Declares the fare-chart search contract: fare zones, passenger options, trip and fare queries,
 * and the last submitted form and results. A static helper flattens passengers into indexed query
 * parameters.
 */
using System.Web;
using PelriTia.Helpers;
using PelriTia.Models;

namespace PelriTia.Services;

public interface IFareChartService
{
    BookingTimesResp? SearchResults { get; set; }
    BookingTimesResp? SearchFaresResults { get; set; }
    QueryTimesFormViewModel? SubmittedForm { get; set; }

    Task<FareZoneResponseModel> GetFareZonesAsync();
    Task<PassengerOptionsResponseModel> GetPassengerOptionsAsync();
    Task<BookingTimesResp?> QueryTripsAsync(QueryTimesFormViewModel form);
    Task<BookingTimesResp?> QueryTripsAsync(EditBookingFormViewModel form);
    Task<BookingTimesResp?> QueryFaresAsync(QueryTimesFormViewModel form);

    /// <summary>
    /// For two passengers this gives four entries, with keys like "passengers[0][id]" URL-encoded
    /// as "passengers%5b0%5d%5bid%5d". Ids are encoded; counts are added as raw objects. The index
    /// keeps keys unique even when ids repeat.
    /// </summary>
    public static Dictionary<string, object> PassengersToParameters(List<PassengerTypeEditViewModel> passengers)
    {
        var parameters = new Dictionary<string, object>();
        for (int i = 0; i < passengers.Count; i++)
        {
            PassengerTypeEditViewModel passenger = passengers[i];
            parameters.Add(HttpUtility.UrlEncode($"passengers[{i}][id]"), HttpUtility.UrlEncode(passenger.Id));
            parameters.Add(HttpUtility.UrlEncode($"passengers[{i}][count]"), passenger.Count);
        }
        return parameters;
    }
}
