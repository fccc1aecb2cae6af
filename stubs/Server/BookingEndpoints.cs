// Stands in for the company back-end's booking service: fare zones, trip queries over the timetable, booking sessions, bookings.
using System.Globalization;
using System.Net;
using System.Text.Json.Nodes;

namespace Server;

public static class Pricing
{
    /// <summary>A passenger's fare: base plus a step per zone crossed, times the trips of the trip configuration; redeemed (pre-paid) trips cost nothing.</summary>
    public static decimal Fare(State s, TripOffer o, PassengerTypeSeed p)
    {
        if (o.TransactionRef != null) return 0;
        var r = s.Region(o.RegionId);
        int Order(string zone, StopSeed stop) => (r.Zones.Find(z => z.Id == zone) ?? r.Zones.Find(z => z.Stops.Contains(stop.Id)))?.Order ?? 0;
        var trips = s.Seed.BookingConfiguration["TripConfiguration"]?["Objects"]?.AsArray().FirstOrDefault(t => (string)t["Name"] == o.TripConfiguration)?["Trips"];
        return (p.Base + p.PerZone * Math.Abs(Order(o.PickupZone, o.Pickup) - Order(o.DropoffZone, o.Dropoff))) * ((int?)trips ?? 1);
    }
}

public static class BookingEndpoints
{
    public record SessionIn(string OutboundDepartureId, string InboundDepartureId);
    public record EditIn(int Booking, string DepartureId);
    public record RatingIn(int BookingId, int RatingValue, string Comment);
    public record PromoIn(string PromoCode);
    public record LegacyIn(List<LegacyItem> Objects);
    public record LegacyItem(DateTime Date, string PickupAtcocode, string DropoffAtcocode, int LineId, int Passengers, string Direction,
        JsonObject Service, List<int> Tickets, List<int> Fares);

    public static void Map(WebApplication app, State s)
    {
        var open = app.MapGroup("/api/bookings");
        open.MapGet("/configuration", () => s.Seed.BookingConfiguration);
        open.MapGet("/fare-zones", (int? regionId) => new
        {
            Objects = s.Region(regionId).Zones.Select(z => ZoneJson(z, s.Region(regionId).Zones.Where(a => z.Associated.Contains(a.Id)).Select(a => ZoneJson(a, null))))
        });
        open.MapGet("/passenger-options", () => new
        {
            Objects = s.Seed.PassengerTypes.Select(p => new { p.Id, p.Name, p.Description, p.RequiresId, p.Seats, p.Passengers, p.Order, p.ExtraId })
        });
        open.MapGet("/trips", (HttpContext c) => Trips(s, c));
        open.MapGet("/times", (string lineId, string pickupAtcocode, string dropoffAtcocode, DateTime? date) =>
        {
            var r = s.Seed.Regions.Find(r => r.Stop(pickupAtcocode) != null) ?? throw new ApiError("Unknown stop.", "pickupAtcocode");
            var from = new[] { date ?? s.Now, s.Now }.Max();
            var items = r.Timetable.Runs(from, from.Date.AddDays(1)).Where(run => run.Service.LineId.ToString() == lineId)
                .Select(run => Match(run, [pickupAtcocode], [dropoffAtcocode], from)).Where(o => o != null && o.Value.run.Calls[o.Value.i].Departure.Date == from.Date).OrderBy(o => o.Value.run.Calls[o.Value.i].Departure)
                .Select(o =>
                {
                    var (run, i, j) = o.Value;
                    return new
                    {
                        RouteDepartureTime = (DateTime?)run.Start, ScheduledDepartureTime = run.Calls[i].Departure, DepartureTime = run.Calls[i].Departure,
                        ArrivalTime = run.Calls[j].Arrival, LineId = lineId, JourneyPatternId = run.Departure.Journey.Id, JourneyPatternSectionId = run.Departure.Journey.Id,
                        run.Service.LineName, Direction = (int)run.Departure.Journey.Direction, Origin = run.Calls[0].Stop.Name, Destination = run.Calls[^1].Stop.Name,
                        Towards = run.Calls[^1].Stop.Name, ServiceDescription = run.Service.Description, RealTime = false, RealTimeStatus = "NotAvailable",
                        RealTimeMinutes = (int?)null, VehicleJourneyId = int.Parse(run.Departure.Id, CultureInfo.InvariantCulture), BookingOptions = Capacity(s, run),
                        Pickup = run.Calls[i].Stop.Json(Timings(run.Calls[i])), DropOff = run.Calls[j].Stop.Json(Timings(run.Calls[j]))
                    };
                }).ToList();
            var stop = r.Stop(pickupAtcocode);
            return new
            {
                AtcoCode = stop.Id, NaptanCode = stop.Id, stop.Name, stop.Locality, stop.Bearing, stop.Indicator, stop.BusStopType, stop.StopType,
                Location = stop.LocationJson, Languages = new object[0], Source = "NextStopApp", LastDeparture = items.LastOrDefault(),
                NextDeparture = items.FirstOrDefault(), IsBankHoliday = (bool?)false, Items = items
            };
        });

        var b = app.MapGroup("/api/bookings").Authorized(s);
        b.MapGet("", (HttpContext c, int? regionId, DateTime? startDate, DateTime? endDate) => s.Bookings
            .Where(x => x.UserId == c.Me().Id && (regionId == null || x.Trip.RegionId == regionId)
                && (startDate == null || x.Trip.PickupTime >= startDate) && (endDate == null || x.Trip.PickupTime <= endDate))
            .OrderBy(x => x.Trip.PickupTime).Select(x => BookingJson(s, x)));
        b.MapGet("/{id:int}", (HttpContext c, int id) => BookingJson(s, Own(s, c, id)));
        b.MapPost("/{id:int}/cancel", (HttpContext c, int id) =>
        {
            var x = Own(s, c, id);
            if (s.Seed.BookingConfiguration["CanCancelBooking"]?.GetValue<bool>() != true) throw new ApiError("Bookings cannot be cancelled online.");
            if (x.Status is not ("Confirmed" or "Pending")) throw new ApiError("This booking is not active.");
            if (x.Trip.PickupTime <= s.Now) throw new ApiError("This trip has already left.");
            x.Status = "Cancelled";
            if (s.Issued.Find(t => t.Id == x.TicketId) is Issued t) t.Cancelled = true;
            s.Notify(c.Me(), "Booking", "BookingUpdated", "Booking cancelled", $"<p>Your {x.Trip.LineName} booking on {x.Trip.PickupTime:ddd d MMM HH:mm} is cancelled.</p>", new { Booking = BookingJson(s, x) });
            return Results.NoContent();
        });
        b.MapPut("/{id:int}", (HttpContext c, int id, EditIn e) =>
        {
            var x = Own(s, c, id);
            var limit = (int?)s.Seed.BookingConfiguration["UpdateBookingLimit"] ?? 0;
            if (x.Status != "Confirmed") throw new ApiError("Only a confirmed booking can be changed.");
            if (x.Edits >= limit) throw new ApiError("This booking cannot be changed again.");
            var offer = Offer(s, e.DepartureId);
            offer.Passengers = x.Trip.Passengers;
            offer.TransactionRef = x.Trip.TransactionRef;
            CheckSeats(s, offer, x);
            (x.Trip, x.Edits) = (offer, x.Edits + 1);
            x.Message = $"Your booking has been moved to {offer.PickupTime:HH:mm} on {offer.PickupTime:ddd d MMM}.";
            if (s.Issued.Find(t => t.Id == x.TicketId)?.Trips.FirstOrDefault() is TicketTrip tt) (tt.Start, tt.Expiry) = (offer.PickupTime.AddMinutes(-15), offer.DropoffTime.AddMinutes(30));
            s.Notify(c.Me(), "Booking", "BookingUpdated", "Booking changed", $"<p>{x.Message}</p>", new { Booking = BookingJson(s, x) });
            return BookingJson(s, x);
        });
        b.MapPost("/{id:int}/rating", (HttpContext c, int id, RatingIn r) =>
        {
            var x = Own(s, c, id);
            if (r.RatingValue is < 1 or > 5) throw new ApiError("Please give a rating from 1 to 5.", "RatingValue");
            if (r.Comment?.Length > 1000) throw new ApiError("The comment is too long.", "Comment");
            if (x.Rating != null) throw new ApiError("This trip has already been rated.");
            if (x.Trip.PickupTime > s.Now) throw new ApiError("A trip can be rated once it has started.");
            (x.Rating, x.Comment) = (r.RatingValue, r.Comment);
            return Results.NoContent();
        });

        b.MapPost("/session", (HttpContext c, SessionIn x) =>
        {
            var u = c.Me();
            var outbound = Offer(s, x.OutboundDepartureId ?? throw new ApiError("Choose an outbound departure.", "OutboundDepartureId"));
            var inbound = x.InboundDepartureId == null ? null : Offer(s, x.InboundDepartureId);
            CheckSeats(s, outbound);
            if (inbound != null) CheckSeats(s, inbound);
            u.Session = new BookingSession { Outbound = outbound, Inbound = inbound, Expiry = s.Now.AddMinutes(s.Seed.Settings.SessionMinutes), Fields = Fields(s, outbound),
                LegFields = new[] { outbound, inbound }.Where(o => o != null).ToDictionary(o => o.Id, o => new JsonArray(s.Seed.LegAddOns.Select(a => (JsonNode)AddOn(s, a)).ToArray())) };
            return SessionJson(s, u.Session);
        });
        b.MapGet("/session", (HttpContext c) => SessionJson(s, Session(s, c.Me())));
        b.MapPut("/session", (HttpContext c, JsonObject cart) => SessionJson(s, Update(s, c.Me(), cart)));
        b.MapPost("/session/promocode", (HttpContext c, PromoIn x) =>
        {
            var session = Session(s, c.Me());
            session.PromoCode = (s.Seed.PromoCodes.Find(p => string.Equals(p.Code, x.PromoCode?.Trim(), StringComparison.OrdinalIgnoreCase))
                ?? throw new ApiError($"The code {x.PromoCode} is not valid.", "PromoCode")).Code;
            return Results.NoContent();
        });
        b.MapDelete("/session/promocode", (HttpContext c) =>
        {
            Session(s, c.Me()).PromoCode = null;
            return Results.NoContent();
        });
        b.MapPost("/session/confirm", (HttpContext c, JsonObject cart) =>
        {
            var session = Update(s, c.Me(), cart);
            foreach (var f in session.Fields.Where(f => (string)f["Name"] == "Passenger").SelectMany(f => f["Options"].AsArray()).SelectMany(o => o["Fields"]?.AsArray() ?? []))
                if ((bool?)f["Required"] == true && string.IsNullOrWhiteSpace(f["Value"]?.ToString()))
                    throw new ApiError($"Please enter {(string)f["Description"]} for every passenger.", (string)f["Id"]);
            CheckSeats(s, session.Outbound);
            if (session.Inbound != null) CheckSeats(s, session.Inbound);
            var total = Totals(s, session).total;
            session.Payment = total > 0 ? TicketEndpoints.NewPayment(s, c.Me(), "booking", total) : null;
            return new
            {
                PaymentOptions = session.Payment == null ? null : TicketEndpoints.PaymentOptions(c, session.Payment),
                Bookings = new[] { session.Outbound, session.Inbound }.Where(o => o != null)
                    .Select(o => BookingJson(s, new Booking { UserId = c.Me().Id, Trip = o, Status = "Pending", PassengerDetails = Passengers(s, session) })),
                ExpiryDate = (DateTime?)session.Expiry
            };
        });
        b.MapPost("/session/complete", (HttpContext c) =>
        {
            var session = Session(s, c.Me());
            if (Totals(s, session).total > 0 && session.Payment?.Status != "Paid") throw new ApiError("This booking has not been paid for.");
            return new { PaymentOptions = (object)null, Bookings = CompleteSession(s, c.Me()).Select(x => BookingJson(s, x)), ExpiryDate = (DateTime?)null };
        });

        b.MapPost("/tickets", (HttpContext c, LegacyIn x) =>
        {
            var u = c.Me();
            var regions = x.Objects?.Select(o => s.Seed.Regions.Find(r => r.Stop(o.PickupAtcocode) != null)?.Id).ToHashSet() ?? [];
            return new
            {
                MyTickets = s.Issued.Where(t => t.OwnerId == u.Id && !t.Ticket.Booking && TicketEndpoints.Status(s, t) is "Purchased" or "Active"
                    && t.Ticket.Regions.Any(r => regions.Contains(r))).Select(t => TicketEndpoints.TicketItemJson(s, t, null, true)),
                Tickets = s.Seed.Tickets.Where(t => !t.Booking && t.Group == null && t.Regions.Any(r => regions.Contains(r))).Select(t => TicketEndpoints.TicketJson(s, t, u))
            };
        });
        b.MapPost("", (HttpContext c, LegacyIn x) =>
        {
            var u = c.Me();
            var made = new List<Booking>();
            foreach (var o in x.Objects ?? [])
            {
                var r = s.Seed.Regions.Find(r => r.Stop(o.PickupAtcocode) != null) ?? throw new ApiError("Unknown stop.", "PickupAtcocode");
                // The app sends 0 when its departure did not name the vehicle journey.
                var vehicleJourney = o.Service?["VehicleJourneyId"]?.ToString() is { } v and not "0" ? v : null;
                var match = r.Timetable.Runs(o.Date.AddHours(-3), o.Date.AddHours(3))
                    .Where(run => run.Service.LineId == o.LineId && (vehicleJourney == null || run.Departure.Id == vehicleJourney))
                    .Select(run => Match(run, [o.PickupAtcocode], [o.DropoffAtcocode], s.Now)).FirstOrDefault(m => m != null && m.Value.run.Calls[m.Value.i].Departure == o.Date)
                    ?? throw new ApiError("This departure is no longer available.");
                foreach (var id in o.Tickets ?? [])
                    if (s.Issued.Find(t => t.Id == id && t.OwnerId == u.Id) is not Issued t || TicketEndpoints.Status(s, t) is not ("Purchased" or "Active"))
                        throw new ApiError("One of the chosen tickets cannot be used.");
                var offer = NewOffer(s, match.run, match.i, match.j, new() { [s.Seed.PassengerTypes[0].Id] = Math.Max(o.Passengers, 1) });
                CheckSeats(s, offer);
                var booking = new Booking { Id = s.NextId(), UserId = u.Id, Trip = offer, LinkedBookingId = made.LastOrDefault()?.Id };
                // One detail per passenger; the app names none, so the first is the booker.
                booking.PassengerDetails = [.. Enumerable.Range(0, offer.Passengers.Values.Sum()).Select(k => new JsonObject
                {
                    ["FirstName"] = k == 0 ? u.FirstName : null, ["LastName"] = k == 0 ? u.LastName : null, ["Email"] = k == 0 ? u.Email : null, ["PassengerTypeId"] = s.Seed.PassengerTypes[0].Id
                })];
                s.Bookings.Add(booking);
                if (made.LastOrDefault() is Booking previous) previous.LinkedBookingId = booking.Id;
                made.Add(booking);
                // The tickets to buy go into the product cart, where checkout takes them.
                foreach (var fareId in o.Fares ?? [])
                {
                    var t = s.Seed.Tickets.Find(t => t.Fares.Any(f => f.Id == fareId)) ?? throw new ApiError("This ticket is not on sale.");
                    var line = u.Cart.Find(l => l.Fare.Id == fareId);
                    if (line == null) u.Cart.Add(line = new CartLine { Ticket = t, Fare = t.Fares.Find(f => f.Id == fareId) });
                    line.Quantity++;
                }
                s.Notify(u, "Booking", "Booking", "Booking confirmed", $"<p>{offer.LineName} from {offer.Pickup.Name} at {offer.PickupTime:ddd d MMM HH:mm}.</p>", new { Booking = BookingJson(s, booking) });
            }
            return new { Objects = made.Select(x => BookingJson(s, x)) };
        });
    }

    static object ZoneJson(ZoneSeed z, IEnumerable<object> associated) => new { z.Id, z.Name, z.Description, z.IsPriority, z.Order, AssociatedZones = associated };

    static object Timings(Call c) => new { DepartureTime = (DateTime?)c.Departure, ArrivalTime = (DateTime?)c.Arrival, RealTime = (object)null };

    static Booking Own(State s, HttpContext c, int id) => s.Bookings.Find(b => b.Id == id && b.UserId == c.Me().Id) ?? throw new ApiError("This booking was not found.");

    static TripOffer Offer(State s, string id) =>
        id != null && s.Offers.TryGetValue(id, out var o) ? o : throw new ApiError("This departure is no longer available; please search again.");

    /// <summary>The first call at a pickup stop and a later one at a drop-off stop, leaving no earlier than from.</summary>
    static (Run run, int i, int j)? Match(Run run, ICollection<string> pickup, ICollection<string> dropoff, DateTime from)
    {
        int i = run.Calls.FindIndex(c => pickup.Contains(c.Stop.Id) && c.Departure >= from);
        int j = i < 0 ? -1 : run.Calls.FindIndex(i + 1, c => dropoff.Contains(c.Stop.Id));
        return j > i && i >= 0 ? (run, i, j) : null;
    }

    static TripOffer NewOffer(State s, Run run, int i, int j, Dictionary<string, int> passengers)
    {
        var o = new TripOffer
        {
            Id = State.Code(8), RegionId = run.Region.Id, LineId = run.Service.LineId, LineName = run.Service.LineName, ServiceDescription = run.Service.Description,
            Origin = run.Calls[0].Stop.Name, Destination = run.Calls[^1].Stop.Name, JourneyId = run.Departure.Journey.Id, DepartureId = run.Departure.Id,
            Direction = run.Departure.Journey.Direction.ToString(), RouteDeparture = run.Start, Pickup = run.Calls[i].Stop, Dropoff = run.Calls[j].Stop,
            PickupTime = run.Calls[i].Departure, DropoffTime = run.Calls[j].Arrival, Capacity = run.Departure.BookingCapacity ?? 0, Passengers = passengers
        };
        s.Offers[o.Id] = o;
        return o;
    }

    static string RunKey(TripOffer o) => $"{o.DepartureId}@{o.RouteDeparture:yyyyMMdd}";

    static int Seats(State s, Dictionary<string, int> passengers) =>
        passengers.Sum(p => p.Value * (s.Seed.PassengerTypes.Find(t => t.Id == p.Key)?.Seats ?? 1));

    static int Booked(State s, string runKey, Booking except = null) =>
        s.Bookings.Where(b => b != except && b.Status is "Confirmed" or "Pending" && RunKey(b.Trip) == runKey).Sum(b => Seats(s, b.Trip.Passengers));

    public static object Capacity(State s, Run run)
    {
        var cap = run.Departure.BookingCapacity ?? 0;
        var booked = Booked(s, run.Key);
        var limitedAt = cap * ((int?)s.Seed.BookingConfiguration["Capacity"]?["LimitedPercentage"] ?? 100) / 100.0;
        bool full = booked >= cap, limited = !full && booked >= limitedAt;
        return new { IsFull = (bool?)full, Capacity = (int?)cap, Bookings = (int?)booked, Limited = limited, Message = limited ? (string)s.Seed.BookingConfiguration["Capacity"]?["LimitedMessage"] : null };
    }

    static void CheckSeats(State s, TripOffer o, Booking except = null)
    {
        if (Booked(s, RunKey(o), except) + Seats(s, o.Passengers) > o.Capacity) throw new ApiError("There are not enough seats left on this departure.");
    }

    /// <summary>GET /api/bookings/trips: bookable departures between two fare zones (or two stops) on a day, with the fares for the passengers.</summary>
    static object Trips(State s, HttpContext c)
    {
        // The app sends keys it has URL-encoded already, so they may arrive encoded once more.
        var q = c.Request.Query.ToDictionary(p => Decode(p.Key), p => Decode(p.Value.ToString()));
        string Get(string k) => q.TryGetValue(k, out var v) && v != "null" && v != "" ? v : null;
        var passengers = new Dictionary<string, int>();
        for (int i = 0; Get($"passengers[{i}][id]") is string id; i++)
            if (int.TryParse(Get($"passengers[{i}][count]"), out var n) && n > 0) passengers[id] = passengers.GetValueOrDefault(id) + n;
        var txRef = Get("transactionRef");
        if (txRef != null)
        {
            var pre = s.Seed.Prepaid.Find(p => string.Equals(p.Ref, txRef, StringComparison.OrdinalIgnoreCase));
            if (pre == null || (DateTime.TryParse(Get("purchaseDate"), CultureInfo.InvariantCulture, out var bought) && bought.Date != pre.PurchaseDate.Date))
                throw new ApiError("No purchase matches this code and date.", "transactionRef");
            if (s.RedeemedRefs.Contains(pre.Ref)) throw new ApiError("This purchase has already been redeemed.", "transactionRef");
            passengers = new(pre.Passengers);
        }
        if (passengers.Count == 0) throw new ApiError("Please add at least one passenger.", "passengers");
        var max = (int?)s.Seed.BookingConfiguration["MaximumPassengersPerBooking"] ?? int.MaxValue;
        if (passengers.Values.Sum() > max) throw new ApiError($"No more than {max} passengers can travel on one booking.", "passengers");
        var onboard = Get("fareType") == "onboard";
        var pickupStop = Get("pickupAtcocode");
        var r = pickupStop != null ? s.Seed.Regions.Find(r => r.Stop(pickupStop) != null) : s.Seed.Regions.Find(r => r.Zones.Any(z => z.Id == Get("pickupZone")));
        if (r == null) throw new ApiError("Please choose where to be picked up.", "pickupZone");
        ZoneSeed Zone(string key) => r.Zones.Find(z => z.Id == Get(key));
        var pz = Zone("pickupZone");
        var dz = Zone("dropoffZone");
        List<string> pickup = pickupStop != null ? [pickupStop] : pz?.Stops ?? [];
        List<string> dropoff = Get("dropoffAtcocode") is string d ? [d] : dz?.Stops ?? throw new ApiError("Please choose where to be dropped off.", "dropoffZone");
        if (pz != null && !pz.Associated.Contains(dz.Id)) throw new ApiError($"There is no service from {pz.Name} to {dz.Name}.", "dropoffZone");

        List<object> Leg(string dateKey, List<string> from, List<string> to, string fromZone, string toZone)
        {
            if (Get(dateKey) is not string text) return null;
            var day = DateTime.Parse(text.TrimEnd('Z'), CultureInfo.InvariantCulture);
            var advance = r.Timetable.Dms.GetServices().Select(x => x.BookingOptions?.HoursBeforeBookingAdvance ?? 0).DefaultIfEmpty(0).Max();
            var earliest = new[] { day, onboard ? s.Now : s.Now.AddHours(advance) }.Max();
            return r.Timetable.Runs(earliest, day.Date.AddDays(1)).Where(run => onboard || run.Bookable)
                .Select(run => Match(run, from, to, earliest)).Where(m => m != null && m.Value.run.Calls[m.Value.i].Departure.Date == day.Date)
                .OrderBy(m => m.Value.run.Calls[m.Value.i].Departure)
                .Select(m =>
                {
                    var o = NewOffer(s, m.Value.run, m.Value.i, m.Value.j, passengers);
                    (o.PickupZone, o.DropoffZone, o.TripConfiguration, o.TransactionRef) = (fromZone, toZone, Get("tripConfiguration"), txRef);
                    return OfferJson(s, m.Value.run, m.Value.i, m.Value.j, o);
                }).ToList();
        }
        return new
        {
            Out = Leg("date", pickup, dropoff, pz?.Id, dz?.Id),
            Return = Leg("returnDate", dropoff, pickup, dz?.Id, pz?.Id)
        };
    }

    static string Decode(string v)
    {
        for (int n = 0; n < 3 && v.Contains('%'); n++) v = WebUtility.UrlDecode(v);
        return v;
    }

    static object OfferJson(State s, Run run, int i, int j, TripOffer o)
    {
        var items = s.Seed.PassengerTypes.Where(p => o.Passengers.ContainsKey(p.Id)).Select(p => (p, n: o.Passengers[p.Id], fare: o.Fare(p, s))).ToList();
        var total = items.Sum(x => x.fare * x.n);
        object Amount(decimal v) => new { Amount = (float)v, DisplayAmount = s.Display(v) };
        var tc = s.Seed.BookingConfiguration["TripConfiguration"]?["Objects"]?.AsArray().FirstOrDefault(t => (string)t["Name"] == o.TripConfiguration);
        return new
        {
            o.Id,
            Service = new
            {
                LineId = run.Service.LineId, JourneyPatternId = o.JourneyId, JourneyPatternSectionId = o.JourneyId,
                VehicleJourneyId = int.Parse(o.DepartureId, CultureInfo.InvariantCulture), Name = run.Service.LineName,
                Direction = (int)run.Departure.Journey.Direction, o.Origin, o.Destination, Towards = o.Destination, Description = o.ServiceDescription,
                RouteDepartureTime = run.Start
            },
            BookingOptions = Capacity(s, run),
            Stops = run.Calls.Skip(i).Take(j - i + 1).Select(c => c.Stop.Json(Timings(c))),
            Engine = (object)null, Features = (object)null,
            Fares = new
            {
                OnlineFare = o.TransactionRef != null ? "Pre-paid" : "Online fare",
                Total = Amount(total),
                Items = items.Select(x => new
                {
                    x.p.Id, PassengerType = x.p.Name, IdRequired = x.p.RequiresId, Quantity = x.n, Amount = (float)x.fare,
                    DisplayAmount = s.Display(x.fare), Total = Amount(x.fare * x.n)
                }),
                Status = "Available", DocumentId = (string)null, TripConfiguration = tc
            },
            Pickup = run.Calls[i].Stop.Json(Timings(run.Calls[i])),
            DropOff = run.Calls[j].Stop.Json(Timings(run.Calls[j]))
        };
    }

    static BookingSession Session(State s, User u)
    {
        if (u.Session == null) throw new ApiError("There is no booking in progress.");
        if (u.Session.Expiry < s.Now && u.Session.Payment?.Status != "Paid")
        {
            u.Session = null;
            throw new ApiError("Your booking session has expired; please start again.");
        }
        return u.Session;
    }

    /// <summary>One set of details per passenger (the first gives an e-mail), then the add-ons.</summary>
    static JsonArray Fields(State s, TripOffer o)
    {
        var fields = new JsonArray();
        JsonObject Field(string id, string name, string type, bool required) => new()
        {
            ["Id"] = id, ["Name"] = name, ["Description"] = name, ["FieldType"] = type, ["IdRequired"] = false, ["Cost"] = null, ["Value"] = null, ["Required"] = required
        };
        foreach (var p in s.Seed.PassengerTypes.Where(p => o.Passengers.ContainsKey(p.Id)))
            for (int k = 1; k <= o.Passengers[p.Id]; k++)
            {
                var sub = new JsonArray(Field("FirstName", "First name", "text", true), Field("LastName", "Last name", "text", true),
                    Field("Email", "E-mail", "email", fields.Count == 0), Field("PhoneNumber", "Mobile number", "tel", false));
                if (p.RequiresId) sub.Add(Field("IdNumber", (string)p.ExtraId?["Placeholder"] ?? "ID number", "text", true));
                fields.Add(new JsonObject
                {
                    ["Name"] = "Passenger", ["Id"] = $"passenger-{p.Id}-{k}", ["Required"] = true,
                    ["Options"] = new JsonArray(new JsonObject
                    {
                        ["Id"] = p.Id, ["Name"] = $"{p.Name} {k}", ["Description"] = p.Description, ["FieldType"] = "text", ["IdRequired"] = p.RequiresId,
                        ["Cost"] = JsonSerializer(s.Price(o.Fare(p, s))), ["Value"] = null, ["Min"] = null, ["Max"] = null, ["Fields"] = sub
                    })
                });
            }
        foreach (var a in s.Seed.AddOns)
            fields.Add(AddOn(s, a));
        return fields;
    }

    /// <summary>An add-on as a field with one yes/no option and its cost.</summary>
    static JsonObject AddOn(State s, AddOnSeed a) => new()
    {
        ["Name"] = a.Name, ["Id"] = a.Id, ["Required"] = false,
        ["Options"] = new JsonArray(new JsonObject
        {
            ["Id"] = a.Id, ["Name"] = a.Description, ["Description"] = a.Description, ["FieldType"] = "text", ["IdRequired"] = false,
            ["Cost"] = JsonSerializer(s.Price(a.Cost)), ["Value"] = false, ["Min"] = null, ["Max"] = null, ["Fields"] = null
        })
    };

    static JsonNode JsonSerializer(object o) => System.Text.Json.JsonSerializer.SerializeToNode(o, State.Json);

    /// <summary>Takes the values the app filled in into the session's fields and into each leg's (the booking's outbound and inbound legs).</summary>
    static BookingSession Update(State s, User u, JsonObject cart)
    {
        var session = Session(s, u);
        Take(session.Fields, cart?["Fields"]);
        foreach (var leg in new[] { "Outbound", "Inbound" }.SelectMany(d => cart?["Booking"]?[d]?["Legs"]?.AsArray() ?? []))
            Take(session.LegFields.GetValueOrDefault((string)leg["Id"]), leg["Fields"]);
        return session;
    }

    /// <summary>Option values and their sub-field values, matched by id.</summary>
    static void Take(JsonArray fields, JsonNode values)
    {
        foreach (var f in values?.AsArray() ?? [])
        {
            var mine = fields?.FirstOrDefault(m => (string)m["Id"] == (string)f["Id"]);
            foreach (var o in f["Options"]?.AsArray() ?? [])
            {
                var option = mine?["Options"].AsArray().FirstOrDefault(m => (string)m["Id"] == (string)o["Id"]);
                if (option == null) continue;
                if (option["Fields"] == null) option["Value"] = o["Value"]?.DeepClone();
                foreach (var sf in o["Fields"]?.AsArray() ?? [])
                    if (option["Fields"]?.AsArray().FirstOrDefault(m => (string)m["Id"] == (string)sf["Id"]) is JsonNode target)
                        target["Value"] = sf["Value"]?.DeepClone();
            }
        }
    }

    static bool Chosen(JsonNode value) => value?.ToString() is "true" or "True" || (int.TryParse(value?.ToString(), out var n) && n > 0);

    static IEnumerable<AddOnSeed> Picked(IEnumerable<AddOnSeed> addOns, JsonArray fields) =>
        addOns.Where(a => Chosen(fields.FirstOrDefault(f => (string)f["Id"] == a.Id)?["Options"]?[0]?["Value"]));

    /// <summary>The passengers in the booking: a booking add-on is charged once for each.</summary>
    static int Travellers(BookingSession x) => x.Outbound.Passengers.Values.Sum();

    static (decimal outbound, decimal inbound, decimal extras, decimal discount, decimal total) Totals(State s, BookingSession x)
    {
        decimal Leg(TripOffer o) => o == null ? 0 : s.Seed.PassengerTypes.Where(p => o.Passengers.ContainsKey(p.Id)).Sum(p => o.Fare(p, s) * o.Passengers[p.Id])
            + Picked(s.Seed.LegAddOns, x.LegFields[o.Id]).Sum(a => a.Cost);
        var extras = Picked(s.Seed.AddOns, x.Fields).Sum(a => a.Cost * Travellers(x));
        var sub = Leg(x.Outbound) + Leg(x.Inbound) + extras;
        var discount = Math.Round(sub * (s.Seed.PromoCodes.Find(p => p.Code == x.PromoCode)?.Percent ?? 0) / 100, 2);
        return (Leg(x.Outbound), Leg(x.Inbound), extras, discount, sub - discount);
    }

    static object SessionJson(State s, BookingSession x)
    {
        var t = Totals(s, x);
        object Pricing(string name, TripOffer o) => o == null ? null : new
        {
            Name = name,
            Items = s.Seed.PassengerTypes.Where(p => o.Passengers.ContainsKey(p.Id)).Select(p => new { p.Name, Total = s.Price(o.Fare(p, s) * o.Passengers[p.Id]), Quantity = o.Passengers[p.Id] })
                .Concat(Picked(s.Seed.LegAddOns, x.LegFields[o.Id]).Select(a => new { Name = a.Description, Total = s.Price(a.Cost), Quantity = 1 })),
            Total = s.Price(name == "Outbound" ? t.outbound : t.inbound)
        };
        object Leg(TripOffer o) => o == null ? null : new
        {
            Legs = new[] { new { o.Id, Details = BookingJson(s, new Booking { Trip = o, Status = "Pending", PassengerDetails = Passengers(s, x) }), Fields = x.LegFields[o.Id] } }
        };
        return new
        {
            ExpiryDate = (DateTime?)x.Expiry,
            Booking = new { Outbound = Leg(x.Outbound), Inbound = Leg(x.Inbound) },
            x.Fields,
            Pricing = new
            {
                Name = "Total",
                Items = Picked(s.Seed.AddOns, x.Fields).Select(a => new { Name = a.Description, Total = s.Price(a.Cost * Travellers(x)), Quantity = Travellers(x) }),
                Outbound = Pricing("Outbound", x.Outbound), Inbound = Pricing("Inbound", x.Inbound),
                SubTotal = s.Price(t.total + t.discount),
                Discount = new { PromoCode = x.PromoCode, Items = x.PromoCode == null ? [] : new[] { new { CodeApplied = x.PromoCode, Total = s.Price(t.discount) } }, Total = s.Price(t.discount) },
                Total = s.Price(t.total)
            },
            PaymentTypesAvailable = t.total > 0 ? new[] { "Card" } : new[] { "Complimentary" },
            PromoCode = x.PromoCode == null ? null : new { Code = x.PromoCode }
        };
    }

    static List<JsonObject> Passengers(State s, BookingSession x) =>
        x.Fields.Where(f => (string)f["Name"] == "Passenger").Select(f =>
        {
            var o = f["Options"][0];
            string V(string id) => o["Fields"]?.AsArray().FirstOrDefault(sf => (string)sf["Id"] == id)?["Value"]?.ToString();
            var type = s.Seed.PassengerTypes.Find(p => p.Id == (string)o["Id"]);
            return new JsonObject
            {
                ["FirstName"] = V("FirstName"), ["LastName"] = V("LastName"), ["Email"] = V("Email"), ["PhoneNumber"] = V("PhoneNumber"),
                ["PassengerTypeId"] = type?.Id, ["PassengerTypeName"] = type?.Name, ["IdRequired"] = type?.RequiresId ?? false, ["Id"] = (string)f["Id"], ["Seats"] = type?.Seats
            };
        }).ToList();

    /// <summary>Turns a paid (or free) session into confirmed bookings, each with its e-ticket, and tells the user.</summary>
    public static List<Booking> CompleteSession(State s, User u)
    {
        var x = u.Session ?? throw new ApiError("There is no booking in progress.");
        var bookingTicket = s.Seed.Tickets.Find(t => t.Booking);
        var paid = Totals(s, x);
        var made = new List<Booking>();
        foreach (var o in new[] { x.Outbound, x.Inbound }.Where(o => o != null))
        {
            var b = new Booking
            {
                Id = s.NextId(), UserId = u.Id, Trip = o, PassengerDetails = Passengers(s, x), LinkedBookingId = made.FirstOrDefault()?.Id,
                Fields = Products(s, s.Seed.LegAddOns, x.LegFields[o.Id]), AllLegFields = Products(s, s.Seed.AddOns, x.Fields, Travellers(x)),
                // The outbound booking also carries the booking's own add-ons and the discount, so the prices add up to what was paid.
                Price = o == x.Inbound ? paid.inbound : paid.total - paid.inbound
            };
            var ticket = TicketEndpoints.Issue(s, u.Id, bookingTicket, bookingTicket.Fares[0], null);
            var trip = new TicketTrip { Id = s.NextId(), ActivatedOn = s.Now, Start = o.PickupTime.AddMinutes(-15), Expiry = o.DropoffTime.AddMinutes(30) };
            ticket.Trips.Add(trip);
            (b.TicketId, b.TripId) = (ticket.Id, trip.Id);
            if (made.FirstOrDefault() is Booking first) first.LinkedBookingId = b.Id;
            s.Bookings.Add(b);
            made.Add(b);
            s.Notify(u, "Booking", "Booking", "Booking confirmed", $"<p>{o.LineName} from {o.Pickup.Name} at {o.PickupTime:ddd d MMM HH:mm}.</p>", new { Booking = BookingJson(s, b) });
        }
        if (x.Outbound.TransactionRef != null) s.RedeemedRefs.Add(x.Outbound.TransactionRef);
        u.Session = null;
        return made;
    }

    /// <summary>The add-ons chosen in the fields, as a booking lists them.</summary>
    static List<object> Products(State s, IEnumerable<AddOnSeed> addOns, JsonArray fields, int quantity = 1) => Picked(addOns, fields)
        .Select(a => (object)new { a.Id, Quantity = quantity, a.Cost, Total = a.Cost * quantity, s.Seed.Settings.Currency, Type = a.Name, Name = a.Description, Value = "true" }).ToList();

    public static object BookingJson(State s, Booking b)
    {
        var o = b.Trip;
        var r = s.Region(o.RegionId);
        var service = r.Timetable.Dms.GetServices().Find(x => x.LineId == o.LineId);
        object Location(StopSeed stop, DateTime time) => new { Atcocode = stop.Id, stop.Name, stop.Locality, stop.Indicator, Time = time };
        return new
        {
            Id = b.Id == 0 ? (int?)null : b.Id,
            Pickup = Location(o.Pickup, o.PickupTime), Dropoff = Location(o.Dropoff, o.DropoffTime), DateOfDravel = o.PickupTime,
            Service = new
            {
                service?.Id, o.LineName, o.LineId, Description = o.ServiceDescription, o.Origin, o.Destination, service?.OperatorCode, service?.TicketMachine,
                Patterns = service?.Journeys.Where(j => j.Id == o.JourneyId).Select(j => new
                {
                    Objects = j.Items.Select(i => new
                    {
                        Id = j.Id, Stop = new { AtcoCode = i.Stop.Id, i.Stop.Name, Location = new { i.Stop.Location.Latitude, i.Stop.Location.Longitude } }, Events = new object[0]
                    }),
                    BushubRouteRefs = new[] { j.Id }, Origin = j.Items[0].Stop.Name, Destination = j.Items[^1].Stop.Name
                })
            },
            b.Status, Vehicle = (object)null, o.Direction, JourneyInfo = new { JourneyPatternId = o.JourneyId },
            Passengers = o.Passengers.Values.Sum(), ValidUntil = (DateTime?)o.DropoffTime, BookingType = "Scheduled",
            FareDetails = new
            {
                PurchasedById = b.UserId, FareSubType = o.TransactionRef != null ? "Redeem" : "Zone", ChartId = r.Id.ToString(CultureInfo.InvariantCulture),
                Fares = s.Seed.PassengerTypes.Where(p => o.Passengers.ContainsKey(p.Id)).Select(p => new
                {
                    p.Id, Quantity = o.Passengers[p.Id], Cost = o.Fare(p, s), s.Seed.Settings.Currency,
                    Rule = new { Id = $"{o.PickupZone}-{o.DropoffZone}" }, Passenger = new { p.Id, p.Name }
                }),
                PickupZoneId = o.PickupZone, DropOffZoneId = o.DropoffZone, Seats = (int?)Seats(s, o.Passengers), b.UniqueCode, Provider = "Server",
                o.TransactionRef, o.TripConfiguration
            },
            b.PassengerDetails, CurrentLegFields = b.Fields, b.AllLegFields,
            Tickets = b.TicketId == null ? [] : new[] { new { Id = b.TicketId.Value, ActivatedTicketId = b.TripId } },
            b.LinkedBookingId, b.Message
        };
    }
}
