/*
 * Holds the map screen's selection state (ticket machine codes, operator, stop, vehicle,
 * direction, route and departure) and derives from it the filtered vehicles, route list,
 * highlighted route and live departure that views bind to. Each selection setter stores its value
 * only when it changes, then queues change notifications for the derived properties through
 * MarkDirty. MarkDirty collects names and flushes them as one PropertyChanged burst 500 ms after
 * the last call. A tracking loop started by StartVehicleTracking fetches live vehicles every 15
 * seconds into a shared list that Vehicles, CurrentVehicle and CurrentDeparture read. Reading
 * CurrentRoute needs CurrentRoutes to have been read first, because it uses the list that getter
 * last cached.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using MibeNo;
using Microsoft.Maui.Devices.Sensors;
using Location = Microsoft.Maui.Devices.Sensors.Location;
using Microsoft.Maui.Maps;
using PelriTia.Models;
using static PelriTia.Models.WeakReferenceMessages;
using PelriTia.Views.Services;
using System.Diagnostics;
using System.Globalization;
using System.Timers;

namespace PelriTia.Services;

public partial class MapService : ObservableObject, IMapService
{
    private IServiceProvider _serviceProvider;
    private IFirebaseCrashlyticsService _crashService;
    private IDataManagementService _dataManagementService;

    /// <summary>
    /// SetTheme is started but not awaited, so Theme keeps its default value until the data service
    /// returns the map theme.
    /// </summary>
    public MapService(
        IServiceProvider serviceProvider,
        IFirebaseCrashlyticsService crashService,
        IDataManagementService dataManagementService
    )
    {
        _serviceProvider = serviceProvider;
        _crashService = crashService;
        _dataManagementService = dataManagementService;
        SetTheme();
    }
    #region Bound properties
    /// <summary>
    /// True when a departure, vehicle or route is selected. With none of those, it is true only in
    /// bus-tracker mode with a ticket machine code or operator selected. ProcessDirtyProperties
    /// raises it with every flush, since it depends on all these selections.
    /// </summary>
    public bool CanGoBack
    {
        get
        {
            if (SelectedDeparture == null && SelectedVehicleRef == null && SelectedRoute == null)
            {
                if (AllowBustracker && (SelectedTMC != null || SelectedNOC != null))
                {
                    return true;
                }
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Filters run in order on the last fetched list, each narrowing the previous result. The
    /// service-code filters split a vehicle's comma-separated code, so a code of "12,12A" passes
    /// when the pre-filter or SelectedTMC holds "12A". Direction compares DirectionRef with the
    /// enum name, ignoring case. An unset filter is skipped, so with no selection every fetched
    /// vehicle is returned.
    /// </summary>
    public List<LiveBusLocationUpdateModel> Vehicles
    {
        get
        {
            IEnumerable<LiveBusLocationUpdateModel> vehs = _lastVehicles ?? Array.Empty<LiveBusLocationUpdateModel>();
            var preFilt = UsersSearchPreFilter;
            if (preFilt != null && preFilt.Any())
            {
                vehs = vehs.Where(x => x.CurrentJourney.TicketMachineServiceCode.Split(",").Intersect(preFilt).Any()).ToList();
            }

            if (SelectedVehicleRef is string vehicleRef)
            {
                vehs = vehs.Where(x => x.Vehicle.Ref == vehicleRef).ToList();
            }
            if (SelectedDirection is Direction direction)
            {
                vehs = vehs.Where(x => x.CurrentJourney.DirectionRef.ToLower() == direction.ToString().ToLower()).ToList();
            }
            if (SelectedTMC is not null)
            {
                vehs = vehs.Where(x => x.CurrentJourney.TicketMachineServiceCode.Split(",").Intersect(SelectedTMC).Any()).ToList();
            }
            if (SelectedNOC is string noc)
            {
                vehs = vehs.Where(x => x.OperatorRef == noc).ToList();
            }

            return vehs.ToList();
        }
    }

    /// <summary>
    /// Journeys of the current service are narrowed by direction and route id and ordered longest
    /// first by stop count. The result is stored in currentRoutesCached for CurrentRoute. With no
    /// service loaded the list is empty.
    /// </summary>
    public List<TripJourney> CurrentRoutes
    {
        get
        {
            var routes = CurrentService?.Journeys ?? new();
            if (SelectedDirection is Direction direction)
            {
                routes = routes.Where(x => x.Direction == direction).ToList();
            }
            if (SelectedRoute is int routRef)
            {
                routes = routes.Where(x => x.Id == routRef).ToList();
            }

            currentRoutesCached = routes.OrderByDescending(x => x.Items.Count).ToList();
            return currentRoutesCached;
        }
    }

    /// <summary>
    /// Returns null while a departure is selected, because CurrentDeparture then shows the trip.
    /// </summary>
    public TripJourney CurrentRoute
    {
        get
        {
            if (SelectedDeparture != null)
            {
                return null;
            }

            // Uses the list from the last CurrentRoutes read rather than recomputing it, so the
            // first entry is the longest matching journey.
            var routes = currentRoutesCached ?? new();
            // make sure any selected routes show
            var route = routes.FirstOrDefault();
            if (route != null)
            {
                // Setting the direction from the shown route marks properties dirty only when it
                // differs, so reading this getter can queue a further notification burst.
                SetSelectedDirection(route.Direction);
                route.Items.ForEach(item =>
                {
                    // Flags only the stop matching the selected stop code; every other stop is
                    // cleared.
                    item.Active = item.Stop.Id == SelectedAtcocode;
                });

                return route;
            }
            return null;
        }
    }

    /// <summary>
    /// Builds the live view of the selected departure. It highlights the selected stop, then, when
    /// the selected vehicle is in the last fetch, finds the stop it is nearest and marks stops
    /// passed, current and ahead. It also sends ScrollToMessage so the view can follow the bus, or
    /// with null when there is nothing to follow.
    /// </summary>
    public TripSpecificJourney CurrentDeparture
    {
        get
        {
            if (SelectedDeparture != null)
            {
                // Start the stopwatch
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();

                var journey = SelectedDeparture.Journey;
                if (SelectedAtcocode != null)
                {
                    journey.Items.ForEach(item =>
                    {
                        // make sure the user's selection is applied off the bat
                        var active = item.Stop.Id == SelectedAtcocode;
                        if (item.Active != active)
                        {
                            item.Active = active;
                        }
                    });
                }

                // now do location stuff. 
                var bus = CurrentVehicle;
                if (bus != null && journey.Items.Count > 0)
                {
                    // A journey code different from the one last tracked means the bus has started
                    // another trip. The view steps back one level, the tracked code is cleared and
                    // no departure is returned. On the first read the tracked code is null, so
                    // this is skipped.
                    if (_lastTripJourneyCode != null && bus.CurrentJourney.JourneyCode != _lastTripJourneyCode)
                    {
                        StepBack();
                        WeakReferenceMessenger.Default.Send(new ScrollToMessage($"CurrentDeparture_Not on a trip", null));
                        _lastTripJourneyCode = null;
                        return null;
                    }
                    _lastTripJourneyCode = bus.CurrentJourney.JourneyCode;
                    var location = new Location(bus.Positioning.Latitude, bus.Positioning.Longitude);
                    var locs = journey.Items.Select(l => new Location(l.Stop.Location.Latitude, l.Stop.Location.Longitude));
                    // Index of the stop nearest the bus. Items is not empty here, so the result is
                    // at least 0.
                    int tripPosition = FindClosestPosition(locs, location);
                    // Route polyline split at the point nearest the bus into travelled and
                    // remaining halves.
                    journey.RouteProgress = SplitPath(journey.Route, location);
                    journey.HasLiveTime = bus?.Vehicle.TimingStatus != null;
                    // Minutes default to 0 when the vehicle reports no timing status.
                    var minutes = bus?.Vehicle.TimingStatus?.Minutes ?? 0;

                    // Stop states are rewritten only when the nearest stop changes, and items
                    // before the previous index are left as they were. Example: with
                    // _lastTripIndex 3 and a new position 5, items 3 and 4 become gone, item 5
                    // current and later items ahead, while items 0 to 2 keep their earlier state.
                    if (tripPosition != _lastTripIndex)
                    {
                        int i = 0;
                        foreach (var item in journey.Items)
                        {
                            var hasGone = i < tripPosition;
                            var isCurrent = i == tripPosition;
                            var hasLiveTime = journey.HasLiveTime;
                            if (i >= _lastTripIndex)
                            {
                                item.UpdateLiveState(hasGone, isCurrent, hasLiveTime, minutes);
                            }
                            i++;
                        }
                        _lastTripIndex = tripPosition;
                        stopwatch.Stop();
                    }

                    // Sent on every read that tracks a bus, even when the position is unchanged.
                    WeakReferenceMessenger.Default.Send(new ScrollToMessage("CurrentDeparture_bus location update", tripPosition));
                }
                else
                {
                    // no updates required
                    journey.Items.ForEach(item =>
                    {
                        // Without a bus on the trip, each stop's status is reset.
                        item.ResetThereStatus();
                    });
                }

                return journey;
            }

            // With no departure, the view is told to clear its scroll target. The stop index is
            // reset, so the next tracked trip updates every stop from index 0.
            WeakReferenceMessenger.Default.Send(new ScrollToMessage("CurrentDeparture_None", null));
            _lastTripIndex = 0;
            return null;
        }
    }

    public LiveBusLocationUpdateModel CurrentVehicle
    {
        get
        {
            // The vehicle list is searched on every read, and the first vehicle with the selected
            // Ref is used.
            if (SelectedVehicleRef != null && _lastVehicles.FirstOrDefault(x => x.Vehicle.Ref == SelectedVehicleRef) is { } vehicle)
            {
                return vehicle;
            }
            return null;
        }
    }
    #endregion

    /// <summary>
    /// When true, StepBack also clears operator and codes at its last level, and CanGoBack counts a
    /// bare code or operator selection.
    /// </summary>
    public bool AllowBustracker { get; set; }

    /// <summary>
    /// Points are "lat,lon" strings read with the invariant culture. Entries without exactly two
    /// parts, unparsable numbers, or coordinates outside ±90 and ±180 are dropped. The closest
    /// index then cuts the route: for index 2, the first two points are travelled and the rest,
    /// starting with the nearest point, remain. A null or empty route gives an empty list rather
    /// than two halves.
    /// </summary>
    private List<string[]> SplitPath(string[] route, Location vehicleLocation)
    {
        if (route == null || route.Length == 0 || vehicleLocation == null)
        {
            return new List<string[]>();
        }

        // Parse route into Location objects
        var locs = route
            .Select(p => p.Split(","))
            .Where(parts => parts.Length == 2)
            .Select(parts =>
            {
                if (!double.TryParse(parts[0], CultureInfo.InvariantCulture, out var lat)) { return null; }
                if (!double.TryParse(parts[1], CultureInfo.InvariantCulture, out var lon)) { return null; }
                if (lat < -90 || lat > 90) { return null; }
                if (lon < -180 || lon > 180) { return null; }
                return new Location(lat, lon);
            })
            .Where(l => l != null)
            .Select(l => l)
            .ToList() ?? new();

        // Find the index of the closest position to the vehicle
        int splitIndex = FindClosestPosition(locs, vehicleLocation);

        // If a valid index is found, split the route
        if (splitIndex >= 0)
        {
            var travelled = route.Take(splitIndex).ToArray();
            var remaining = route.Skip(splitIndex).ToArray();
            return new List<string[]> { travelled, remaining };
        }

        // If no valid index is found, return an empty travelled route and the full original route
        return new List<string[]> { Array.Empty<string>(), route };
    }

    // Finds the closest position index, if none found, returns -1
    private int FindClosestPosition(IEnumerable<Location> path, Location item)
    {
        // Linear scan with a strict less-than, so on equal distances the earliest index wins.
        var shortestDistance = double.MaxValue;
        int? distanceIndex = null;
        // find the closest position. Just so we can split the polyline
        int index = 0;
        foreach (var position in path)
        {
            var distance = Distance.BetweenPositions(position, item).Meters;
            if (distance < shortestDistance)
            {
                shortestDistance = distance;
                distanceIndex = index;
            }
            index++;
        }
        return distanceIndex ?? -1;
    }

    #region Setters
    public void SetNearbyStops(List<StopItem> value)
    {
        // The update is skipped when the old and new lists hold the same stops in the same order.
        // Setting null twice is also skipped.
        if (value == null ? NearbyStops == null : NearbyStops != null && NearbyStops.SequenceEqual(value))
        {
            return;
        }
        NearbyStops = value;
        // Queues NearbyStops for the debounced burst, in addition to the change the generated
        // property raises at once.
        MarkDirty(nameof(NearbyStops));
    }

    /// <summary>
    /// Splits a comma-separated code list. Lists are compared by reference, so any non-null string
    /// makes a new list and counts as a change even when the codes are the same.
    /// </summary>
    public async Task SetSelectedTMC(string? value) => await SetSelectedTMC(value?.Split(",").ToList());
    /// <summary>
    /// Selecting codes clears the search pre-filter, then loads the service on the main thread.
    /// Processing stays true while the service is fetched.
    /// </summary>
    public async Task SetSelectedTMC(List<string>? value)
    {
        if (SelectedTMC != value)
        {
            SelectedTMC = value;
            UsersSearchPreFilter = new();
            if (value != null)
            {
                // get the service description
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    Processing = true;
                    var service = await _dataManagementService.GetServiceAndRoutes(value ?? new());
                    if (service == null)
                    {
                        CurrentService = null;
                        Processing = false;
                        return;
                    }
                    RichServiceItem richService = new RichServiceItem(_serviceProvider, service);
                    
                    if (richService is { } result)
                    {
                        // The service's operator becomes the selected operator, which narrows
                        // Vehicles by OperatorRef.
                        SetSelectedNOC(result.OperatorCode);
                    }

                    CurrentService = richService;
                    // Waypoint assignment runs in the background without being awaited, so
                    // Processing is cleared before it ends. The route properties are marked dirty
                    // again once waypoints are in.
                    _ = Task.Run(async () =>
                    {
                        _dataManagementService.UpdateRichServiceItem(richService);
                        await _dataManagementService.AssignWaypoints(CurrentService);
                        MarkDirty(nameof(CurrentRoutes));
                        MarkDirty(nameof(CurrentRoute));
                        MarkDirty(nameof(CurrentDeparture));
                    });
                    Processing = false;
                });
            } 
            else
            {
                // Clearing the codes also drops the loaded service, so CurrentRoutes becomes
                // empty.
                CurrentService = null;
            }
            // Runs after the service load finishes or fails, so views reread routes, departure and
            // vehicles in one burst.
            MarkDirty(nameof(CurrentRoutes));
            MarkDirty(nameof(CurrentRoute));
            MarkDirty(nameof(CurrentDeparture));
            MarkDirty(nameof(Vehicles));
            MarkDirty(nameof(CurrentVehicle));
        }
    }

    /// <summary>
    /// Lists only the stops inside the central 45% of the visible map span. When the query returns
    /// no stops, the current nearby list is left as is. Nothing here is awaited, so it completes
    /// synchronously.
    /// </summary>
    public async Task ShowNearbyStops()
    {
        var stops = _dataManagementService.QueryServices.GetStops();
        if (stops?.Count > 0)
        {
            var stopsList = FilterLocationsInSpan(stops, VisibleRegion);
            SetNearbyStops(stopsList.ToList());
        }
    }

    public async Task HideNearbyStops()
    {
        // Null clears the stop layer, and a second call while it is already null is skipped by
        // SetNearbyStops.
        SetNearbyStops(null);
    }

    /// <summary>
    /// Unlike the other selection setters, this marks nothing dirty. Vehicles picks up the operator
    /// change on the next flush queued by another setter or by the tracking loop.
    /// </summary>
    public void SetSelectedNOC(string value)
    {
        if (SelectedNOC != value)
        {
            SelectedNOC = value;
        }
    }

    /// <summary>
    /// Changing the highlighted stop refreshes every derived property, because CurrentRoute and
    /// CurrentDeparture mark the active stop when read.
    /// </summary>
    public void SetSelectedAtcocode(string? value)
    {
        if (SelectedAtcocode != value)
        {
            SelectedAtcocode = value;
            MarkDirty(nameof(CurrentRoutes));
            MarkDirty(nameof(CurrentRoute));
            MarkDirty(nameof(CurrentDeparture));
            MarkDirty(nameof(Vehicles));
            MarkDirty(nameof(CurrentVehicle));
        }
    }

    public void SetSelectedVehicleRef(string value)
    {
        if (SelectedVehicleRef != value)
        {
            SelectedVehicleRef = value;
            // Another bus is on another journey: the last tracked journey and its stop are
            // forgotten, so the new bus is neither compared with them nor left unmarked.
            _lastTripJourneyCode = null;
            _lastTripIndex = 0;
            MarkDirty(nameof(CurrentRoutes));
            MarkDirty(nameof(CurrentRoute));
            MarkDirty(nameof(CurrentDeparture));
            MarkDirty(nameof(Vehicles));
            MarkDirty(nameof(CurrentVehicle));
        }
    }

    public void SetSelectedDirection(Direction? value)
    {
        if (SelectedDirection != value)
        {
            SelectedDirection = value;
            MarkDirty(nameof(CurrentRoutes));
            MarkDirty(nameof(CurrentRoute));
            MarkDirty(nameof(CurrentDeparture));
            MarkDirty(nameof(Vehicles));
            MarkDirty(nameof(CurrentVehicle));
        }
    }

    public void SetSelectedRoute(int? value)
    {
        if (SelectedRoute != value)
        {
            SelectedRoute = value;
            MarkDirty(nameof(CurrentRoutes));
            MarkDirty(nameof(CurrentRoute));
            MarkDirty(nameof(CurrentDeparture));
            MarkDirty(nameof(Vehicles));
            MarkDirty(nameof(CurrentVehicle));
        }
    }

    /// <summary>
    /// Selecting a departure makes CurrentRoute return null and hands the trip display to
    /// CurrentDeparture.
    /// </summary>
    public void SetSelectedDeparture(DepartureItem value)
    {
        if (SelectedDeparture != value)
        {
            SelectedDeparture = value;
            MarkDirty(nameof(CurrentRoutes));
            MarkDirty(nameof(CurrentRoute));
            MarkDirty(nameof(CurrentDeparture));
            MarkDirty(nameof(Vehicles));
            MarkDirty(nameof(CurrentVehicle));
        }
    }

    /// <summary>
    /// Only stored: ShowNearbyStops reads it the next time stops are listed, and no derived
    /// property is marked.
    /// </summary>
    public void SetVisibleRegion(MapSpan value)
    {
        if (VisibleRegion != value)
        {
            VisibleRegion = value;
        }
    }
    #endregion

    #region Debounce
    /// <summary>
    /// Each Debounce call replaces this timer, so only the timer from the latest call fires.
    /// </summary>
    private System.Timers.Timer _debounceTimer;

    /// <summary>
    /// Restarts the wait on every call, so a burst of calls runs the action once, delayMilliseconds
    /// after the last one. System.Timers.Timer raises Elapsed on a thread-pool thread, so the
    /// action does not run on the UI thread.
    /// </summary>
    private void Debounce(System.Action action, int delayMilliseconds)
    {
        _debounceTimer?.Stop();
        _debounceTimer = new System.Timers.Timer(delayMilliseconds);
        _debounceTimer.Elapsed += (s, e) =>
        {
            _debounceTimer?.Stop();
            _debounceTimer = null;
            action();
        };
        _debounceTimer?.Start();
    }

    #endregion

    /// <summary>
    /// Names waiting to be announced. The set drops duplicates, so a property marked several times
    /// in one burst is raised once. It is locked because MarkDirty is called from the tracking
    /// loop, background tasks and timer threads.
    /// </summary>
    private readonly HashSet<string> _dirtyProperties = new();
    public void MarkDirty(string propertyName)
    {
        lock (_dirtyProperties)
        {
            _dirtyProperties.Add(propertyName);
        }
        // Example: a selection setter marks five names in a row. Each call resets the 500 ms
        // timer, so one flush raises all five plus CanGoBack.
        Debounce(() => ProcessDirtyProperties(), 500);
    }

    private void ProcessDirtyProperties()
    {
        string[] props;
        lock (_dirtyProperties)
        {
            // The snapshot and clear happen under the lock, so names marked while notifications
            // run go into the next burst instead of being lost.
            props = _dirtyProperties.ToArray();
            _dirtyProperties.Clear();
        }
        foreach (var prop in props)
        {
            OnPropertyChanged(prop);
        }
        OnPropertyChanged(nameof(CanGoBack));
    }

    /// <summary>
    /// Not awaited by its callers, so Theme is updated whenever the data service returns.
    /// </summary>
    private async Task SetTheme()
    {
        Theme = await _dataManagementService.MapTheme();
    }

    /// <summary>
    /// Returns the style for the lower-cased machine code from the Theme currently held. The
    /// refresh started here only affects later calls.
    /// </summary>
    public MapStyle GetServiceStyle(string machineCode = "default")
    {
        // take this opportunity to keep it up to date
        SetTheme();
        machineCode = machineCode.ToLower();
        return IDataManagementService.GetSafeMapStyle(Theme, machineCode);
    }

    /// <summary>
    /// Looks for exactly one live vehicle running this departure. It must match the ticket machine
    /// code when the line's service is known, the direction by enum name ignoring case, and the
    /// scheduled departure time, where both missing also counts as equal. Unlike Vehicles, the code
    /// is compared whole, not split on commas.
    /// </summary>
    public async Task TryGetTripFromDeparture(BusStopDepartureItemModel departure)
    {
        Processing = true;
        var service = _dataManagementService.QueryServices.GetServices().Find(x => x.LineId.ToString() == departure.LineId);
        var tmc = service?.TicketMachine.Code;

        var vehs = _lastVehicles;
        if (tmc != null)
        {
            vehs = vehs.Where(b => b.CurrentJourney.TicketMachineServiceCode == tmc);
        }
        vehs = vehs.Where(b => b.CurrentJourney.DirectionRef.ToLower() == ((Direction)departure.Direction).ToString().ToLower());
        
        vehs = vehs.Where(b => (b.CurrentJourney.DepartureTime == null && departure.RouteDepartureTime == null) || (b.CurrentJourney.DepartureTime == departure.RouteDepartureTime));

        // A single match selects that bus and derives the trip from it; TryGetTripFromVehicle is
        // not awaited, so that selection can finish after this method returns. No match, or
        // several matches, fall back to showing the timetabled route pattern without a bus.
        if (vehs is not null && vehs.Count() == 1)
        {
            // Must be unique
            var bus = vehs.First();
            SetSelectedVehicleRef(bus.Vehicle.Ref);
            TryGetTripFromVehicle(bus);
        }
        else
        {
            // Force a specific trip
            SetSelectedDeparture(null);
            SetSelectedVehicleRef(null);
            // Awaited so the service is loaded before the route and direction are applied to it.
            await SetSelectedTMC(tmc);
            SetSelectedRoute(departure.JourneyPatternSectionId);
            SetSelectedDirection((Direction)departure.Direction);
        }
        Processing = false;
    }

    /// <summary>
    /// Does nothing when the vehicle's DirectionRef is not a Direction name (case ignored).
    /// Otherwise it loads the vehicle's service and picks the timetabled departure whose time
    /// prints as the same text and whose journey runs in the same direction.
    /// </summary>
    public async Task TryGetTripFromVehicle(LiveBusLocationUpdateModel bus)
    {
        if (Enum.TryParse(typeof(Direction), bus.CurrentJourney.DirectionRef, true, out var result))
        {
            Processing = true;
            var dir = (Direction)result;
            var tmc = bus.CurrentJourney.TicketMachineServiceCode;
            var departureTime = bus.CurrentJourney.DepartureTime;

            await SetSelectedTMC(tmc);
            SetSelectedDirection(dir);
            if (CurrentService is { } service)
            {
                var deps = service.Departures.Where(d => d.DepartureTime.ToString() == departureTime.ToString()).ToList().Find(d => d.Journey.Direction == dir);

                if (deps == null)
                {
                    // this could happen when OpCo or Tracker host their own DepartureTime Sync.
                    // Lets just log the error quietly so we can get a count stats and we can fix them
                    var message = $"Could not find a specific departure. TMC:{tmc}. Direction:{dir}. Departure Time:{departureTime}.";
                    Console.WriteLine(message);
                    _crashService.RecordException(new Exception(message));
                    Processing = false;
                    return;
                }

                // Selecting the departure and its journey id makes CurrentDeparture follow the bus
                // on this trip.
                SetSelectedDeparture(deps);
                SetSelectedRoute(deps.Journey.Id);
            }

            Processing = false;
        }
    }

    /// <summary>
    /// Builds a box around the span centre whose height and width are regionScale of the span's,
    /// with inclusive edges. Example: centre latitude 51.5 with 0.2 degrees of latitude gives a
    /// 0.09 window, so stops from 51.455 to 51.545 pass. The query is deferred and runs when the
    /// result is enumerated.
    /// </summary>
    public static IEnumerable<StopItem> FilterLocationsInSpan(IEnumerable<StopItem> locations, MapSpan span)
    {
        double regionScale = 0.45;
        Location center = span.Center;

        regionScale = Math.Clamp(regionScale, 0.01, 1); // only valid values allowed

        double latitudeWindow = span.LatitudeDegrees * regionScale;
        double longitudeWindow = span.LongitudeDegrees * regionScale;

        double halfRegionScaledLatitude = latitudeWindow / 2;
        double halfRegionScaledLongitude = longitudeWindow / 2;

        double minLat = center.Latitude - halfRegionScaledLatitude;
        double maxLat = center.Latitude + halfRegionScaledLatitude;

        double minLong = center.Longitude - halfRegionScaledLongitude;
        double maxLong = center.Longitude + halfRegionScaledLongitude;

        var filteredLocations = locations.Where(loc => loc.Location.Latitude >= minLat &&
                                                       loc.Location.Latitude <= maxLat &&
                                                       loc.Location.Longitude >= minLong &&
                                                       loc.Location.Longitude <= maxLong);

        return filteredLocations;
    }

    /// <summary>
    /// Non-null while a tracking loop runs; StartVehicleTracking uses it as the running flag.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource;
    private readonly TimeSpan _interval = TimeSpan.FromSeconds(15); // Interval between checks
    /// <summary>
    /// Nearest-stop index from the last CurrentDeparture update; stops before it are not rewritten
    /// on later updates.
    /// </summary>
    private int _lastTripIndex = 0;
    /// <summary>
    /// Journey code of the followed bus from the last update; null means there is nothing to
    /// compare against yet.
    /// </summary>
    private string? _lastTripJourneyCode = null;
    /// <summary>
    /// Latest fetched vehicles, replaced whole by the tracking loop and read by Vehicles,
    /// CurrentVehicle and TryGetTripFromDeparture.
    /// </summary>
    private IEnumerable<LiveBusLocationUpdateModel> _lastVehicles = Array.Empty<LiveBusLocationUpdateModel>();
    public void StartVehicleTracking()
    {
        if (_cancellationTokenSource != null)
            return; // Prevent starting multiple timers

        _cancellationTokenSource = new CancellationTokenSource();
        // Started without awaiting; the loop runs until the token is cancelled.
        RunTimerAsync(_cancellationTokenSource.Token);
    }

    public void StopVehicleTracking()
    {
        // Cancelling ends the loop at its next check or during the delay. A fetch already running
        // is not given the token and still completes. Clearing the source allows a later restart.
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource = null;
    }

    private async Task RunTimerAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                await Task.Run(async () =>
                {
                    Console.WriteLine("getting vehicles...");
                    // get the vehicles first, then the reset code will actually do the selecting
                    var vehicles = await _dataManagementService.GetVehiclesAsync();
                    // only mark dirty if there's a change in the selected bus time
                    var newBusTime = vehicles?.Find(x => x.Vehicle.Ref == SelectedVehicleRef)?.RecordedAtTime;
                    // Read before _lastVehicles is replaced, so it still holds the previous
                    // fetch's time for the selected bus. When both times are null, nothing is
                    // marked.
                    var oldBusTime = CurrentVehicle?.RecordedAtTime;
                    if (newBusTime != oldBusTime)
                    {
                        MarkDirty(nameof(CurrentVehicle));
                        MarkDirty(nameof(CurrentDeparture));
                    }

                    // These dont have to match as the selection is independent
                    _lastVehicles = vehicles ?? new();
                    // Vehicles is marked on every fetch, even when nothing changed.
                    MarkDirty(nameof(Vehicles));
                });
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception ex)
            {
                // Any other failure is recorded, and the loop carries on to the next interval.
                _crashService.RecordException(ex);
            }

            try
            {
                // The 15-second wait starts after the fetch finishes, so each cycle lasts the
                // fetch time plus the interval.
                await Task.Delay(_interval, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                break;
            }
        }
    }

    /// <summary>
    /// The toolkit turns the fields below into public observable properties whose setters raise
    /// PropertyChanged at once. The Set methods add the debounced updates for derived values.
    /// </summary>
    [ObservableProperty]
    private MapSpan enforceRegion;
    [ObservableProperty]
    private MapTheme theme;
    [ObservableProperty]
    private bool processing;

    [ObservableProperty]
    private bool isShowingUser = true;

    [ObservableProperty]
    private List<string> usersSearchPreFilter = new();

    /// <summary>
    /// Filled only by the CurrentRoutes getter and read by CurrentRoute.
    /// </summary>
    private List<TripJourney> currentRoutesCached;

    [ObservableProperty]
    private List<StopItem> nearbyStops;

    [ObservableProperty]
    public RichServiceItem currentService;

    [ObservableProperty]
    private List<string>? selectedTMC;

    [ObservableProperty]
    private string? selectedNOC;

    [ObservableProperty]
    private string selectedAtcocode;

    [ObservableProperty]
    private string selectedVehicleRef;

    [ObservableProperty]
    private Direction? selectedDirection;

    [ObservableProperty]
    private int? selectedRoute;

    [ObservableProperty]
    private DepartureItem selectedDeparture;

    [ObservableProperty]
    private MapSpan visibleRegion;

    /// <summary>
    /// Same names as a selection change, plus CurrentService; all of them fold into one debounced
    /// burst.
    /// </summary>
    public void MarkAllDirty()
    {
        MarkDirty(nameof(CurrentService));
        MarkDirty(nameof(CurrentRoutes));
        MarkDirty(nameof(CurrentRoute));
        MarkDirty(nameof(CurrentDeparture));
        MarkDirty(nameof(Vehicles));
        MarkDirty(nameof(CurrentVehicle));
    }

    /// <summary>
    /// Clears every selection. The code call is not awaited, but with null it loads nothing and
    /// finishes before returning.
    /// </summary>
    public void Reset()
    {
        SetSelectedDirection(null);
        SetSelectedAtcocode(null);
        SetSelectedVehicleRef(null);
        SetSelectedRoute(null);
        SetSelectedDeparture(null);
        SetSelectedNOC(null);
        SetSelectedTMC((string?)null);
    }

    /// <summary>
    /// Clears the stop and vehicle, then undoes one level of selection. A selected departure is
    /// cleared first. Otherwise a route is cleared on its own when its direction has more than one
    /// journey to choose from. Otherwise route and direction are cleared together, plus operator
    /// and codes in bus-tracker mode. CurrentDeparture also calls this when the followed bus
    /// changes journey.
    /// </summary>
    public void StepBack()
    {
        // stepping back off any dead locks
        SetSelectedAtcocode(null);
        SetSelectedVehicleRef(null);
        if (SelectedDeparture != null)
        {
            SetSelectedDeparture(null);
        }
        else if (SelectedRoute != null && CurrentService.Journeys.Where(x => x.Direction == SelectedDirection).Count() > 1)
        {
            SetSelectedRoute(null);
        }
        else
        {
            SetSelectedRoute(null);
            SetSelectedDirection(null);
            if (AllowBustracker)
            {

                SetSelectedNOC(null);
                SetSelectedTMC((string?)null);
            }
        }
    }

    /// <summary>
    /// Matches every known service against the term with Search.
    /// </summary>
    public List<ServiceItem> FindServices(string searchTerm)
    {
        var result = _dataManagementService.QueryServices.GetServices().Where(x => Search(x, searchTerm)).ToList();
        return result;
    }

    /// <summary>
    /// Joins the description and line name with the locality and name of each distinct stop on
    /// every journey, with no separator. It then strips spaces and lowercases both sides for a
    /// substring test. Example: "High St" becomes "highst" and matches a stop named "High Street".
    /// Because the parts are joined directly, a match can span the end of one part and the start of
    /// the next.
    /// </summary>
    public static bool Search(ServiceItem x, string searchTerm)
    {
        var searchString = x.Description + x.LineName;
        var stopsSearchStings = x.Journeys.SelectMany(j => j.Items.Select(i => i.Stop)).Select(stop => stop.Locality + stop.Name).Prepend(searchString).Distinct();
        var byStop = String.Join("", stopsSearchStings).Replace(" ", "").ToLower().Contains(searchTerm.Replace(" ", "").ToLower());
        return byStop;
    }
}
