/*
 * Builds the parameter dictionaries sent to IAPIService.QueryTripsAsync for trip searches, edited
 * bookings and onboard fare searches, and keeps the last submitted form and results as public
 * properties. Each builder merges its fixed fields with the passenger parameters from
 * IFareChartService.PassengersToParameters. Fare zones and passenger options are cached for 60
 * minutes under keys that include the current region id.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using PelriTia.Helpers;
using PelriTia.Models;
using System.Linq;
using System.Text.Json.Nodes;

namespace PelriTia.Services;

public class FareChartService : ObservableObject, IFareChartService
{
    /// <summary>
    /// Internal rather than private; FareCalculatorService clears entries through _memoryCache
    /// directly.
    /// </summary>
    internal IAPIService _apiService;
    internal IPopupService _popupService;
    internal ICache _memoryCache;
    internal IAuthenticationService _authenticationService;
    internal INavigationService _navigationService;
    internal IFirebaseConfigService _configurationService;

    /// <summary>
    /// Assigned by QueryTripsAsync(QueryTimesFormViewModel) and QueryFaresAsync before their API
    /// call, so it holds the form even when that call then fails.
    /// </summary>
    public QueryTimesFormViewModel SubmittedForm { get; set; }

    public BookingTimesResp SearchResults { get; set; }
    public BookingTimesResp SearchFaresResults { get; set; } 

    public FareChartService(IAPIService apiService, IPopupService popupService, ICache memoryCache, IAuthenticationService authenticationService, INavigationService navigationService, IFirebaseConfigService configurationService)
    {
        _apiService = apiService;
        _popupService = popupService;
        _memoryCache = memoryCache;
        _authenticationService = authenticationService;
        _navigationService = navigationService;
        _configurationService=configurationService;
    }

    /// <summary>
    /// Mutates the form it is given: a one-way search has ReturnDate cleared. Null form fields
    /// become null values rather than missing keys; with no origin zone, for example, "pickupZone"
    /// maps to null.
    /// </summary>
    public async Task<BookingTimesResp> QueryTripsAsync(QueryTimesFormViewModel x)
    {
        SubmittedForm = x;
        if (x.IsReturn == false)
            x.ReturnDate = null;

        var extendedParameters = new Dictionary<string, object>()
        {
            { "date", x.OutboundDate?.ToString(StringHelper.ISO8601String) },
            { "pickupZone", x.OriginZone?.Id },
            { "dropoffZone", x.DestinationZone?.Id },
            { "returnDate", x.ReturnDate?.ToString(StringHelper.ISO8601String)},
            { "tripConfiguration", x.TripConfiguration?.Value}
        };

        // A redeem search replaces the caller's Passengers with an empty list, so passenger
        // parameters are built from no passengers.
        if (x.IsRedeem)
        {
            extendedParameters.Add("transactionRef", x.TransactionRef);
            extendedParameters.Add("purchaseDate", x.PurchaseDate);
            x.Passengers = new List<PassengerTypeEditViewModel>();
        }
            

        // ToDictionary throws if a passenger parameter repeats one of the keys above.
        var rp = extendedParameters.Concat(IFareChartService.PassengersToParameters(x.Passengers)).ToDictionary();

        SearchResults = await _apiService.QueryTripsAsync(rp);
        return SearchResults;
    }

    /// <summary>
    /// Edited bookings search by stop code: the zone fields carry the literal text "null" and the
    /// atcocode fields carry the stops. This overload leaves SubmittedForm and SearchResults
    /// untouched.
    /// </summary>
    public async Task<BookingTimesResp> QueryTripsAsync(EditBookingFormViewModel x)
    {
        var extendedParameters = new Dictionary<string, object>()
        {
            { "date", x.OutboundDate?.ToString(StringHelper.ISO8601String) },
            { "pickupZone", "null" },
            { "dropoffZone", "null" },
            { "pickupAtcocode", x.OriginAtcocode},
            { "dropoffAtcocode", x.DestinationAtcocode },
            
        };
        var rp = extendedParameters.Concat(IFareChartService.PassengersToParameters(x.Passengers)).ToDictionary();
        return await _apiService.QueryTripsAsync(rp);
    }

    /// <summary>
    /// Same shape as the trip search, with "fareType" set to "onboard" and no trip configuration;
    /// it also clears ReturnDate on one-way forms, and keeps its results in SearchFaresResults so
    /// SearchResults is preserved.
    /// </summary>
    public async Task<BookingTimesResp> QueryFaresAsync(QueryTimesFormViewModel x)
    {
        SubmittedForm = x;
        if (x.IsReturn == false)
            x.ReturnDate = null;

        var extendedParameters = new Dictionary<string, object>()
        {
            { "fareType", "onboard" },
            { "date", x.OutboundDate?.ToString(StringHelper.ISO8601String) },
            { "pickupZone", x.OriginZone?.Id },
            { "dropoffZone", x.DestinationZone?.Id },
            { "returnDate", x.ReturnDate?.ToString(StringHelper.ISO8601String)},
        };
        var rp = extendedParameters.Concat(IFareChartService.PassengersToParameters(x.Passengers)).ToDictionary();

        SearchFaresResults = await _apiService.QueryTripsAsync(rp);
        return SearchFaresResults;
    }

    public async Task<FareZoneResponseModel> GetFareZonesAsync()
    {
        // Region 7, for example, gives "fareZones_7"; with no region the key is "fareZones_".
        string cacheKey = $"fareZones_{StorageHelper.Region?.Id}";
        var cachedResponse = _memoryCache.GetCache<FareZoneResponseModel>(cacheKey);

        // A cached response with no objects counts as a miss, so it is fetched again and the entry
        // overwritten.
        if (cachedResponse != null && cachedResponse.Objects.Count > 0)
        {
            return cachedResponse;
        }

        var response = await _apiService.GetFareZonesAsync(StorageHelper.Region?.Id);
        _memoryCache.SetCache(cacheKey, response, TimeSpan.FromMinutes(60));
        return response;
    }

    /// <summary>
    /// Unlike fare zones, any non-null cached value is returned; the key varies by region even
    /// though the API call takes no region.
    /// </summary>
    public async Task<PassengerOptionsResponseModel> GetPassengerOptionsAsync()
    {
        string cacheKey = $"passengerOptions_{StorageHelper.Region?.Id}";
        var cachedResponse = _memoryCache.GetCache<PassengerOptionsResponseModel>(cacheKey);

        if (cachedResponse != null)
        {
            return cachedResponse;
        }

        var response = await _apiService.GetPassengerOptionsAsync();
        _memoryCache.SetCache(cacheKey, response, TimeSpan.FromMinutes(60));
        return response;
    }
}
