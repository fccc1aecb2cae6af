// Stands in for the company back-end's timetable and live-vehicle feeds, and for Google Places autocomplete and Directions over the same timetable.
using System.Globalization;
using System.Text.Json;
using MibeNo;

namespace Server;

public record Call(StopSeed Stop, DateTime Arrival, DateTime Departure);

/// <summary>One dated run of a departure: its service, the departure and the times at each stop.</summary>
public record Run(RegionSeed Region, ServiceItem Service, DepartureItem Departure, List<Call> Calls)
{
    public DateTime Start => Calls[0].Departure;
    public DateTime End => Calls[^1].Arrival;
    public string Key => $"{Departure.Id}@{Start:yyyyMMdd}";
    public int IndexOf(string atco) => Calls.FindIndex(c => c.Stop.Id == atco);
    public bool Bookable => Service.BookingOptions != null;
}

/// <summary>The region's timetable read through MibeNo's DMSData, dated onto any day.</summary>
public class Timetable(RegionSeed region)
{
    public DMSData Dms { get; } = new(region.Import.Deserialize<DataImportRegionModel>(State.Json));

    public IEnumerable<Run> Runs(DateTime from, DateTime to)
    {
        for (var day = from.Date.AddDays(-1); day <= to.Date; day = day.AddDays(1))
            foreach (var s in Dms.GetServices(day, day.AddDays(1).AddTicks(-1)))
                foreach (var d in s.Departures.Where(d => RunsOn(d.Days, day.DayOfWeek)))
                {
                    var shift = day - d.DepartureTime.Date;
                    var run = new Run(region, s, d, d.Journey.Items.Select(i => new Call(region.Stop(i.Stop.Id), i.ArrivalTime + shift, i.DepartureTime + shift)).ToList());
                    if (run.End >= from && run.Start <= to) yield return run;
                }
    }

    static bool RunsOn(JourneyDaysEnum[] days, DayOfWeek d) => days.Any(x => x switch
    {
        JourneyDaysEnum.MondayToSunday => true,
        JourneyDaysEnum.MondayToFriday => d is not (DayOfWeek.Saturday or DayOfWeek.Sunday),
        JourneyDaysEnum.MondayToSaturday => d != DayOfWeek.Sunday,
        JourneyDaysEnum.Weekend => d is DayOfWeek.Saturday or DayOfWeek.Sunday,
        JourneyDaysEnum.NotMonday => d != DayOfWeek.Monday,
        JourneyDaysEnum.NotTuesday => d != DayOfWeek.Tuesday,
        JourneyDaysEnum.NotWednesday => d != DayOfWeek.Wednesday,
        JourneyDaysEnum.NotFriday => d != DayOfWeek.Friday,
        _ => x.ToString() == d.ToString()
    });

    /// <summary>Vehicles are handed out in the order a day's runs start, so a bus keeps its trip between polls.</summary>
    public VehicleSeed VehicleFor(Run run)
    {
        var day = Runs(run.Start.Date, run.Start.Date.AddDays(1).AddTicks(-1)).Where(x => x.Start.Date == run.Start.Date)
            .OrderBy(x => x.Start).ThenBy(x => x.Departure.Id).ToList();
        return region.Vehicles[day.FindIndex(x => x.Key == run.Key) % region.Vehicles.Count];
    }

    /// <summary>Runs on the road now, each with its bus (a bus still on an earlier run is not double-booked).</summary>
    public List<(Run Run, VehicleSeed Vehicle)> Live(DateTime now) =>
        Runs(now, now).Where(r => r.Start <= now && now <= r.End).OrderBy(r => r.Start)
            .Select(r => (r, VehicleFor(r))).DistinctBy(x => x.Item2.Ref).ToList();
}

public static class DmsEndpoints
{
    public static void Map(WebApplication app, State s)
    {
        var dms = app.MapGroup("/api/dms");
        dms.MapGet("/regions/{regionId:int}/data", (int regionId, DateTime? date) => s.Region(regionId).Import);
        dms.MapGet("/regions/{regionId:int}/line-updates", (int regionId, DateTime? date) => new
        {
            Items = s.Region(regionId).Timetable.Dms.LineIdUpdates().Where(x => date == null || x.Item2 > date)
                .Select(x => new { BushubLineId = x.Item1, LastUpdated = x.Item2 })
        });
        dms.MapGet("/lines/{lineId:int}/waypoints", (int lineId) =>
        {
            var service = s.Seed.Regions.SelectMany(r => r.Timetable.Dms.GetServices()).FirstOrDefault(x => x.LineId == lineId)
                ?? throw new ApiError("Unknown line.", "lineId");
            return service.Journeys.Select(j => new { j.Id, j.Route });
        });
        dms.MapGet("/stops/{atcoCode}/departures", (string atcoCode, DateTime? departAfter) =>
        {
            var r = s.Seed.Regions.Find(r => r.Stop(atcoCode) != null) ?? throw new ApiError("Unknown stop.", "atcoCode");
            var stop = r.Stop(atcoCode);
            var after = departAfter ?? s.Now;
            var live = r.Timetable.Live(s.Now).Select(x => x.Run.Key).ToHashSet();
            var calls = r.Timetable.Runs(after, after.AddHours(24)).Select(run => (run, i: run.IndexOf(atcoCode)))
                .Where(x => x.i >= 0 && x.i < x.run.Calls.Count - 1 && x.run.Calls[x.i].Departure >= after)
                .OrderBy(x => x.run.Calls[x.i].Departure).ToList();
            var items = calls.Take(20).Select(x => DepartureJson(s, x.run, x.i, live.Contains(x.run.Key))).ToList();
            var today = r.Timetable.Runs(after.Date, after.Date.AddDays(1).AddTicks(-1)).Select(run => (run, i: run.IndexOf(atcoCode)))
                .Where(x => x.i >= 0 && x.i < x.run.Calls.Count - 1 && x.run.Calls[x.i].Departure.Date == after.Date)
                .OrderBy(x => x.run.Calls[x.i].Departure).LastOrDefault();
            return new
            {
                AtcoCode = stop.Id, NaptanCode = stop.Id, stop.Name, stop.Locality, stop.Bearing, stop.Indicator, stop.BusStopType, stop.StopType,
                Location = stop.LocationJson, Languages = new object[0],
                Source = "NextStopApp",
                LastDeparture = today.run == null ? null : DepartureJson(s, today.run, today.i, false),
                NextDeparture = items.FirstOrDefault(), IsBankHoliday = (bool?)false, Items = items
            };
        });
        dms.MapGet("/regions/{regionId:int}/vehicles", (int regionId) =>
        {
            var r = s.Region(regionId);
            var items = r.Timetable.Live(s.Now).Select(x => LiveJson(s, r, x.Run, x.Vehicle)).ToList();
            return new { Count = items.Count, DateGenerated = (DateTime?)s.Now, Items = items };
        });
        dms.MapGet("/regions/{regionId:int}/vehicles/{vehicleRef}", (int regionId, string vehicleRef) =>
        {
            var r = s.Region(regionId);
            var v = r.Vehicles.Find(v => v.Ref == vehicleRef) ?? throw new ApiError("Unknown vehicle.", "vehicleRef");
            var run = r.Timetable.Live(s.Now).Find(x => x.Vehicle == v).Run;
            return new { Objects = new[] { VehicleJson(s, v, run) } };
        });

        // Unlike Google's Places autocomplete, this stub ignores sessiontoken, checks only that
        // some key is present, and reads no other query parameters such as radius or components.
        // It matches seeded places and timetable stops by a plain case-insensitive substring of
        // the name, and uses location only to order the results by distance. It returns at most
        // five predictions.
        app.MapGet("/maps/api/place/autocomplete/json", (string input, string sessiontoken, string location, string key) =>
        {
            if (string.IsNullOrEmpty(key)) return (object)new { status = "REQUEST_DENIED", error_message = "The request is missing an API key.", predictions = new object[0] };
            // Google takes location as "lat,lng" with decimal points; this stub also accepts comma
            // decimals, and a value it cannot parse only drops the distance ordering.
            var near = LatLng(location);
            var found = Places(s).Where(p => p.Name.Contains(input ?? "", StringComparison.OrdinalIgnoreCase))
                .OrderBy(p => p.Name.StartsWith(input ?? "", StringComparison.OrdinalIgnoreCase) ? 0 : 1)
                .ThenBy(p => near == null ? 0 : Metres(p.Latitude, p.Longitude, near.Value.lat, near.Value.lng)).Take(5)
                .Select(p =>
                {
                    var at = p.Name.IndexOf(input, StringComparison.OrdinalIgnoreCase);
                    var match = new[] { new { length = input.Length, offset = at } };
                    return new
                    {
                        description = $"{p.Name}, {p.Address}", place_id = p.PlaceId, reference = p.PlaceId, matched_substrings = match,
                        structured_formatting = new { main_text = p.Name, main_text_matched_substrings = match, secondary_text = p.Address },
                        terms = new[] { new { offset = 0, value = p.Name }, new { offset = p.Name.Length + 2, value = p.Address } },
                        types = p.Types
                    };
                }).ToList();
            return new { status = found.Count > 0 ? "OK" : "ZERO_RESULTS", predictions = found };
        });

        // Unlike Google Directions, which plans by the mode parameter and returns one route unless
        // alternatives=true, this stub always plans transit and ignores mode, alternatives and
        // waypoints. It returns up to three routes, each a single direct bus ride with a walk at
        // each end. departure_time and arrival_time bind only as numeric Unix seconds, so Google's
        // "now" is not accepted here.
        app.MapGet("/maps/api/directions/json", (HttpRequest req, string origin, string destination, long? departure_time, long? arrival_time, string transit_routing_preference, string key) =>
        {
            if (string.IsNullOrEmpty(key)) return (object)new { status = "REQUEST_DENIED", error_message = "The request is missing an API key.", routes = new object[0] };
            // Origins and destinations resolve only from "place_id:" ids of this stub's places and
            // stops or from "lat,lng" text; Google also geocodes address text, which here gives
            // NOT_FOUND.
            var from = Resolve(s, origin);
            var to = Resolve(s, destination);
            if (from == null || to == null) return new { status = "NOT_FOUND", routes = new object[0] };
            var arriveBy = arrival_time != null;
            var when = DateTimeOffset.FromUnixTimeSeconds(arrival_time ?? departure_time ?? new DateTimeOffset(s.Now).ToUnixTimeSeconds()).LocalDateTime;
            // less_walking is the only routing preference acted on, ranking by total walk first;
            // Google's fewer_transfers changes nothing here.
            var routes = Journeys(s, from.Value, to.Value, when, arriveBy)
                .OrderBy(j => transit_routing_preference == "less_walking" ? j.Walk : 0)
                .ThenBy(j => arriveBy ? -j.Leave.Ticks : j.Arrive.Ticks)
                .Take(3).Select(j => RouteJson(s, from.Value, to.Value, j)).ToList();
            // geocoded_waypoints stays empty, where Google gives one entry for the origin, the
            // destination and each waypoint.
            return new { status = routes.Count > 0 ? "OK" : "ZERO_RESULTS", geocoded_waypoints = new object[0], routes };
        });
    }

    static object DepartureJson(State s, Run run, int i, bool live) => new
    {
        RouteDepartureTime = (DateTime?)run.Start, ScheduledDepartureTime = run.Calls[i].Departure, DepartureTime = run.Calls[i].Departure,
        ArrivalTime = run.Calls[i].Arrival, LineId = run.Service.LineId.ToString(CultureInfo.InvariantCulture),
        JourneyPatternId = run.Departure.Journey.Id, JourneyPatternSectionId = run.Departure.Journey.Id, run.Service.LineName,
        Direction = (int)run.Departure.Journey.Direction, Origin = run.Calls[0].Stop.Name, Destination = run.Calls[^1].Stop.Name,
        Towards = run.Calls[^1].Stop.Name, ServiceDescription = run.Service.Description,
        RealTime = live, RealTimeStatus = live ? "OnTime" : "NotAvailable", RealTimeMinutes = live ? (int?)0 : null,
        VehicleJourneyId = int.Parse(run.Departure.Id, CultureInfo.InvariantCulture),
        BookingOptions = run.Bookable ? BookingEndpoints.Capacity(s, run) : null, Pickup = (object)null, DropOff = (object)null
    };

    /// <summary>Where the bus is now: at a stop during its wait, else part way to the next stop.</summary>
    static object LiveJson(State s, RegionSeed r, Run run, VehicleSeed v)
    {
        var now = s.Now;
        int i = run.Calls.FindLastIndex(c => c.Arrival <= now);
        var at = run.Calls[i];
        var next = run.Calls[Math.Min(i + 1, run.Calls.Count - 1)];
        bool atStop = now <= at.Departure || next == at;
        double f = atStop ? 0 : (now - at.Departure) / (next.Arrival - at.Departure);
        double lat = at.Stop.Latitude + (next.Stop.Latitude - at.Stop.Latitude) * f, lng = at.Stop.Longitude + (next.Stop.Longitude - at.Stop.Longitude) * f;
        var bearing = (Math.Atan2(next.Stop.Longitude - at.Stop.Longitude, next.Stop.Latitude - at.Stop.Latitude) * 180 / Math.PI + 360) % 360;
        var current = atStop ? at.Stop : next.Stop;
        return new
        {
            CurrentJourney = new
            {
                DepartureTime = (DateTime?)run.Start, PublishedLineName = run.Service.LineName,
                DirectionRef = run.Departure.Journey.Direction.ToString().ToLowerInvariant(), BlockRef = v.Ref,
                DataFrameRef = run.Start.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), DatedVehicleJourneyRef = run.Departure.Id,
                TicketMachineServiceCode = run.Service.TicketMachine.Code, run.Departure.JourneyCode,
                CurrentStop = new { Atcocode = current.Id, current.Name, current.Locality, VisitNumber = "1" },
                Destination = new { Atcocode = run.Calls[^1].Stop.Id, run.Calls[^1].Stop.Name, run.Calls[^1].Stop.Locality, VisitNumber = "1" },
                VehicleAtStop = atStop, ProgressBetweenStopsPercentage = (double?)Math.Round(f * 100, 1)
            },
            Positioning = new { Latitude = lat, Longitude = lng, Bearing = Math.Round(bearing).ToString(CultureInfo.InvariantCulture) },
            Vehicle = VehicleJson(s, v, run),
            OperatorRef = run.Service.OperatorCode, RecordedAtTime = (DateTime?)now, ValidUntilTime = (DateTime?)now.AddMinutes(1), DbCreated = now,
            DataSetId = r.Id, Provider = "Server", InPanic = (bool?)false, Monitored = (bool?)true
        };
    }

    /// <summary>Details of a bus; its load follows the hour of day and how far through its trip it is.</summary>
    static object VehicleJson(State s, VehicleSeed v, Run run)
    {
        var now = s.Now;
        var cleaned = now.Date + TimeSpan.Parse(v.CleanedAt, CultureInfo.InvariantCulture);
        if (cleaned > now) cleaned = cleaned.AddDays(-1);
        int? seated = null;
        if (run != null)
        {
            var peak = now.Hour is >= 7 and < 9 or >= 16 and < 18 ? 0.9 : 0.5;
            seated = (int)Math.Round(v.SeatedCapacity * peak * Math.Sin(Math.PI * (now - run.Start) / (run.End - run.Start)));
        }
        var load = seated / (double)v.SeatedCapacity;
        return new
        {
            v.Id, v.Name, v.Ref, TimingStatus = new { Minutes = 0, Status = run == null ? "NotAvailable" : "OnTime" }, LastCleaned = (DateTime?)cleaned,
            Depots = new[] { new { Id = 1, Name = v.Depot } },
            Features = new { HasWifi = (bool?)v.HasWifi, HasUSBChargingPort = (bool?)v.HasUSBChargingPort, HasAudioAnnouncements = (bool?)v.HasAudioAnnouncements },
            Accessibility = new { WheelchairRamp = (bool?)v.WheelchairRamp, WheelchairCapacity = (int?)v.WheelchairCapacity },
            v.Size,
            Occupancy = new
            {
                SeatedCapacity = (int?)v.SeatedCapacity, SeatedOccupancy = seated, WheelchairCapacity = (int?)v.WheelchairCapacity, WheelchairOccupancy = seated == null ? null : (int?)0,
                Status = load == null ? "NotAvailable" : load < 0.35 ? "Low" : load < 0.7 ? "Medium" : "High"
            },
            VehicleUniqueId = v.Ref, VehicleFeatureRef = v.Ref, VehicleMonitoringRef = v.Ref
        };
    }

    record Place(string PlaceId, string Name, string Address, double Latitude, double Longitude, List<string> Types);

    static IEnumerable<Place> Places(State s) =>
        s.Seed.Places.Select(p => new Place(p.PlaceId, p.Name, p.Address, p.Latitude, p.Longitude, p.Types))
            .Concat(s.Seed.Regions.SelectMany(r => r.Stops.Select(x => new Place("stop:" + x.Id, x.Name, $"{x.Indicator}, {x.Locality}", x.Latitude, x.Longitude, ["bus_station", "transit_station"]))));

    /// <summary>"lat,lng" with a point or, as some cultures write it, a comma for decimals.</summary>
    static (double lat, double lng)? LatLng(string text)
    {
        var p = text?.Split(',');
        if (p is { Length: 4 }) p = [$"{p[0]}.{p[1]}", $"{p[2]}.{p[3]}"];
        return p is { Length: 2 } && double.TryParse(p[0], CultureInfo.InvariantCulture, out var lat) && double.TryParse(p[1], CultureInfo.InvariantCulture, out var lng)
            ? (lat, lng) : null;
    }

    static (double lat, double lng, string name)? Resolve(State s, string where)
    {
        if (where?.StartsWith("place_id:") == true)
            return Places(s).FirstOrDefault(p => p.PlaceId == where[9..]) is Place p ? (p.Latitude, p.Longitude, $"{p.Name}, {p.Address}") : null;
        return LatLng(where) is var (lat, lng) ? (lat, lng, where) : null;
    }

    static double Metres(double lat1, double lng1, double lat2, double lng2) => new StopSeed { Latitude = lat1, Longitude = lng1 }.MetresTo(lat2, lng2);

    record Journey(Run Run, int Board, int Alight, double WalkFrom, double WalkTo)
    {
        public double Walk => WalkFrom + WalkTo;
        public DateTime Leave => Run.Calls[Board].Departure.AddSeconds(-WalkFrom / WalkSpeed);
        public DateTime Arrive => Run.Calls[Alight].Arrival.AddSeconds(WalkTo / WalkSpeed);
    }

    const double WalkSpeed = 1.3, WalkLimit = 1500;

    /// <summary>Direct bus journeys: board at a stop within walking distance of the origin, alight near the destination.</summary>
    static IEnumerable<Journey> Journeys(State s, (double lat, double lng, string name) from, (double lat, double lng, string name) to, DateTime when, bool arriveBy) =>
        s.Seed.Regions.SelectMany(r => r.Timetable.Runs(arriveBy ? when.AddHours(-12) : when, arriveBy ? when : when.AddHours(12)))
            .Select(run =>
            {
                Journey best = null;
                for (int i = 0; i < run.Calls.Count - 1; i++)
                    for (int j = i + 1; j < run.Calls.Count; j++)
                    {
                        var j1 = new Journey(run, i, j, run.Calls[i].Stop.MetresTo(from.lat, from.lng), run.Calls[j].Stop.MetresTo(to.lat, to.lng));
                        if (j1.WalkFrom <= WalkLimit && j1.WalkTo <= WalkLimit && (best == null || j1.Walk < best.Walk)) best = j1;
                    }
                return best;
            })
            .Where(j => j != null && (arriveBy ? j.Arrive <= when : j.Leave >= when));

    static object RouteJson(State s, (double lat, double lng, string name) from, (double lat, double lng, string name) to, Journey j)
    {
        var board = j.Run.Calls[j.Board];
        var alight = j.Run.Calls[j.Alight];
        var (start, end) = (j.Leave, j.Arrive);
        var op = s.Seed.Operators.GetValueOrDefault(j.Run.Service.OperatorCode);
        var style = s.Seed.MapThemes["default"]?[j.Run.Service.TicketMachine.Code.ToLowerInvariant()] ?? s.Seed.MapThemes["default"]?["default"];
        object Loc(double lat, double lng) => new { lat = (float)lat, lng = (float)lng };
        // Google gives time_zone as an IANA name; TimeZoneInfo.Local.Id is one on Linux and macOS
        // but a Windows zone id on Windows.
        object Time(DateTime t) => new { text = t.ToString("HH:mm", CultureInfo.InvariantCulture), time_zone = TimeZoneInfo.Local.Id, value = (int)new DateTimeOffset(t).ToUnixTimeSeconds() };
        object Dist(double m) => new { text = m < 1000 ? $"{m:0} m" : $"{m / 1000:0.0} km", value = (int)m };
        object Dur(TimeSpan d) => new { text = $"{Math.Max(1, (int)Math.Round(d.TotalMinutes))} mins", value = (int)d.TotalSeconds };
        object Walk(double fromLat, double fromLng, double toLat, double toLng, double m, string to) => new
        {
            distance = Dist(m), duration = Dur(TimeSpan.FromSeconds(m / WalkSpeed)), start_location = Loc(fromLat, fromLng), end_location = Loc(toLat, toLng),
            html_instructions = $"Walk to {to}", travel_mode = "WALKING", steps = new object[0]
        };
        var rideMetres = Enumerable.Range(j.Board, j.Alight - j.Board).Sum(k => j.Run.Calls[k].Stop.MetresTo(j.Run.Calls[k + 1].Stop.Latitude, j.Run.Calls[k + 1].Stop.Longitude));
        var steps = new object[]
        {
            Walk(from.lat, from.lng, board.Stop.Latitude, board.Stop.Longitude, j.WalkFrom, board.Stop.Name),
            new
            {
                distance = Dist(rideMetres), duration = Dur(alight.Arrival - board.Departure),
                start_location = Loc(board.Stop.Latitude, board.Stop.Longitude), end_location = Loc(alight.Stop.Latitude, alight.Stop.Longitude),
                html_instructions = $"Bus towards {j.Run.Calls[^1].Stop.Name}", travel_mode = "TRANSIT", steps = new object[0],
                transit_details = new
                {
                    arrival_stop = new { location = Loc(alight.Stop.Latitude, alight.Stop.Longitude), name = alight.Stop.Name },
                    departure_stop = new { location = Loc(board.Stop.Latitude, board.Stop.Longitude), name = board.Stop.Name },
                    arrival_time = Time(alight.Arrival), departure_time = Time(board.Departure),
                    headsign = j.Run.Calls[^1].Stop.Name, num_stops = j.Alight - j.Board,
                    line = new
                    {
                        agencies = new[] { new { name = op?.Name ?? j.Run.Service.OperatorCode, url = op?.Url, phone = op?.Phone } },
                        name = j.Run.Service.Description, short_name = j.Run.Service.LineName,
                        color = (string)style?["Color"], text_color = "#FFFFFF",
                        vehicle = new { name = "Bus", type = "BUS", icon = "//maps.example/icons/bus.png" }
                    }
                }
            },
            Walk(alight.Stop.Latitude, alight.Stop.Longitude, to.lat, to.lng, j.WalkTo, to.name)
        };
        double[] lats = [from.lat, to.lat, board.Stop.Latitude, alight.Stop.Latitude], lngs = [from.lng, to.lng, board.Stop.Longitude, alight.Stop.Longitude];
        return new
        {
            summary = j.Run.Service.LineName, copyrights = "Timetable data", warnings = new string[0],
            bounds = new { northeast = Loc(lats.Max(), lngs.Max()), southwest = Loc(lats.Min(), lngs.Min()) },
            legs = new[]
            {
                new
                {
                    arrival_time = Time(end), departure_time = Time(start), distance = Dist(j.Walk + rideMetres), duration = Dur(end - start),
                    end_address = to.name, end_location = Loc(to.lat, to.lng), start_address = from.name, start_location = Loc(from.lat, from.lng),
                    steps, traffic_speed_entry = new object[0], via_waypoint = new object[0]
                }
            }
        };
    }
}
