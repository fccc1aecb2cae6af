using MibeNo;
using Microsoft.Maui.Maps;
using PelriTia.Models;
using PelriTia.Views.Services;

namespace PelriTia.Services;

/// <summary>
/// Shared map state: selections made here drive which vehicles, routes and stops are shown.
/// </summary>
public interface IMapService
{
    bool CanGoBack { get; }
    /// <summary>
    /// While set, pages expect the map to stay within this region.
    /// </summary>
    MapSpan EnforceRegion { get; set; } // this can be set by a page to prevent the map from moving
    bool Processing { get; } // we are fetching from API
    List<LiveBusLocationUpdateModel> Vehicles { get; } // list of currentvehicles
    LiveBusLocationUpdateModel CurrentVehicle { get; }
    RichServiceItem CurrentService { get; }

    List<TripJourney> CurrentRoutes { get; }
    TripJourney CurrentRoute { get; }
    TripSpecificJourney CurrentDeparture { get; }

    List<StopItem> NearbyStops { get; }

    string SelectedNOC { get; }
    /// <summary>
    /// Selections use setter methods rather than property setters so the service can react to each
    /// change.
    /// </summary>
    void SetSelectedNOC(string value);
    List<string> SelectedTMC { get; }
    /// <summary>
    /// Async because changing the selected service can trigger fetching route data.
    /// </summary>
    Task SetSelectedTMC(string value);
    /// <summary>
    /// Takes several TMC values at once, matching SelectedTMC being a list.
    /// </summary>
    Task SetSelectedTMC(List<string> value);
    Task ShowNearbyStops();
    Task HideNearbyStops();
    string SelectedAtcocode { get; }
    void SetSelectedAtcocode(string value);
    string SelectedVehicleRef { get; }
    void SetSelectedVehicleRef(string value);
    Direction? SelectedDirection { get; }
    void SetSelectedDirection(Direction? value);
    int? SelectedRoute { get; }
    void SetSelectedRoute(int? value);
    MapSpan VisibleRegion { get; }
    void SetVisibleRegion(MapSpan value);
    DepartureItem SelectedDeparture { get; }

    List<string> UsersSearchPreFilter { get; set; }

    /// <summary>
    /// Some depots may not want to exibit Bus Tracker buttons, this is on a User by User basis and is User Configured.
    /// </summary>
    bool AllowBustracker { get; set; }

    void SetSelectedDeparture(DepartureItem value);

    void StartVehicleTracking();
    void StopVehicleTracking();
    /// <summary>
    /// May leave the current trip unset when no trip can be matched to the departure.
    /// </summary>
    Task TryGetTripFromDeparture(BusStopDepartureItemModel departure);
    Task TryGetTripFromVehicle(LiveBusLocationUpdateModel vehicle);

    void Reset();
    /// <summary>
    /// Returns to the previous selection; check CanGoBack first.
    /// </summary>
    void StepBack();

    List<ServiceItem> FindServices(string searchTerm);

    /// <summary>
    /// Raises change notification for one property so bound views refresh.
    /// </summary>
    void MarkDirty(string propertyName);
    void MarkAllDirty();
}
