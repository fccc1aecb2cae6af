/*
 * Exercises the booking features from the phone against the loopback server. StartAsync rewrites
 * the server's seed file per test, cut to one passenger type and then changed by the caller, and
 * passes its path as configuration before picking the region. The other helpers stack on it:
 * AnnAsync registers the account and returns its own HTTP client, SignInAsync and BookedAsync sign
 * the phone in, and SearchedAsync also runs a zone search. Tests assert on the screen text the
 * commands return and on the server's test endpoints for payments and the clock. The last test
 * drives the departures view model directly to check its sort orders.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using PelriTia.Models;
using PelriTia.Tests.Phone;
using PelriTia.Views.Bookings;
using Xunit;

namespace PelriTia.Tests.Bookings;

/// <summary>Jobs G1-G7, run from the phone against the stand-in server, and the rules they rest on.</summary>
[Collection(PhoneCollection.Name)]
public class BookingJobsTests
{
    const string Email = "ann@example.com", Password = "secret1";
    /// <summary>
    /// Read once when the class loads; every test books, searches and compares against this date.
    /// </summary>
    static readonly DateTime Tomorrow = DateTime.Today.AddDays(1);
    /// <summary>
    /// The form the "pick" command takes for the date fields.
    /// </summary>
    static readonly string Day = Tomorrow.ToString("yyyy-MM-dd");

    /// <summary>
    /// A new phone in Northvale; the server's seed has one passenger type (so the booking form
    /// counts one adult by itself) and whatever <paramref name="change"/> makes of it.
    /// </summary>
    static async Task<PhoneApp> StartAsync(Action<JsonObject>? change = null, IDictionary<string, string>? remote = null)
    {
        // Read fresh for each phone, so one test's changes never reach another.
        var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")))!.AsObject();
        // DeepClone is needed because a JsonNode that already has a parent cannot be added to a
        // second array.
        seed["PassengerTypes"] = new JsonArray(seed["PassengerTypes"]![0]!.DeepClone());
        change?.Invoke(seed);
        // A temp file passed as --Seed, so the server starts from exactly this data.
        var path = Path.GetTempFileName();
        File.WriteAllText(path, seed.ToJsonString());
        var app = await PhoneApp.StartAsync(remote, null, $"--Seed={path}");
        app.Do("tap Northvale");
        return app;
    }

    /// <summary>Ann's account on the server, and her own calls to it.</summary>
    static async Task<HttpClient> AnnAsync(PhoneApp app)
    {
        await app.RegisterAsync(Email, Password, "Ann", "Lee");
        return await app.SignedInClientAsync(Email, Password);
    }

    /// <summary>The login page, as the app opens it.</summary>
    static string LogIn(PhoneApp app) => app.LogIn(Email, Password);

    /// <summary>Ann, with her account, signs in on the phone from the login page; returns her own calls to the server.</summary>
    static async Task<HttpClient> SignInAsync(PhoneApp app)
    {
        var ann = await AnnAsync(app);
        app.Do("go Authentication_Login");
        LogIn(app);
        return ann;
    }

    /// <summary>Ann, signed in on the phone, holds a Flex booking from the bus station to the hospital tomorrow at 09:00.</summary>
    static async Task<(HttpClient ann, int id)> BookedAsync(PhoneApp app)
    {
        var ann = await AnnAsync(app);
        // The booking is made through Ann's own client, not the phone, so the tests start from an
        // existing booking; its id is read from Objects[0].
        var made = await (await ann.PostAsJsonAsync("/api/bookings", new
        {
            Objects = new[] { new { Date = Tomorrow.AddHours(9), PickupAtcocode = "NV0001", DropoffAtcocode = "NV0003", LineId = 150, Passengers = 1, Direction = "Outbound" } }
        })).Content.ReadFromJsonAsync<JsonObject>();
        // Opens login straight by route, so the phone holds a session for the booking's owner.
        app.Do("go Authentication_Login");
        LogIn(app);
        return (ann, (int)made!["Objects"]![0]!["Id"]!);
    }

    /// <summary>The zone form for tomorrow (opened at <paramref name="route"/> unless null), with <paramref name="more"/> entries, searched.</summary>
    static string Departures(PhoneApp app, string? route = "Bookings_CreateBooking", params string[] more)
    {
        // A null route means the caller has already opened the form, as on the redeem page.
        if (route != null)
            app.Do($"go {route}");
        app.Do("tap \"Travelling from\"");
        app.Do("tap \"Town Centre\"");
        app.Do("tap \"Travelling to\"");
        app.Do("tap Hospital");
        // Extra commands run after the date is picked and before Search, so a return leg or more
        // passengers can be added.
        app.Do($"pick OutboundDate {Day}");
        foreach (var command in more)
            app.Do(command);
        return app.Do("tap Search");
    }

    static string Passenger(PhoneApp app, string email = Email)
    {
        app.Do("enter \"First name\" Ann");
        app.Do("enter \"Last name\" Lee");
        app.Do($"enter E-mail {email}");
        // Returns the page that follows the passenger form, or the form again with an error if it
        // is refused.
        return app.Do("tap proceed");
    }

    [Fact]
    public async Task G1_my_bookings_lists_a_booking_and_opens_it()
    {
        await using var app = await StartAsync();
        var (_, id) = await BookedAsync(app);
        var list = app.Do("go ///Bookings_MyBookings");
        Assert.Contains($"REF : {id}", list);
        var booking = app.Do($"tap \"REF : {id}\"");
        Assert.Contains($"== REF : {id} (//Bookings_MyBookings/Booking)", booking);
        // Dates on the booking page read like "March 4, 2026 09:00", the MMMM d, yyyy form.
        Assert.Contains($"{Tomorrow:MMMM d, yyyy} 09:00", booking);
        Assert.Contains("General Hospital", booking);
    }

    [Fact]
    public async Task G2_booking_is_added_to_the_wallet_and_cancelled()
    {
        await using var app = await StartAsync();
        var (ann, id) = await BookedAsync(app);
        app.Do("go ///Bookings_MyBookings");
        app.Do($"tap \"REF : {id}\"");
        // The wallet button opens the server's wallet page in the browser, keyed by booking id and
        // the signed-in e-mail.
        Assert.Contains($"> browser: {app.ServerUrl}/portal/wallet/booking/{id}/google/?emailaddress={Email}", app.Do("tap Add to wallet"));
        Assert.Contains("snackbar: Your booking has been cancelled.", app.Do("tap Cancel"));
        // The cancel is checked on the server through Ann's client, not just on screen.
        var booking = await ann.GetFromJsonAsync<JsonObject>($"/api/bookings/{id}");
        Assert.Equal("Cancelled", (string)booking!["Status"]!);
    }

    [Fact]
    public async Task G3_booking_moves_to_another_departure()
    {
        await using var app = await StartAsync();
        var (_, id) = await BookedAsync(app);
        app.Do("go ///Bookings_MyBookings");
        app.Do($"tap \"REF : {id}\"");
        app.Do("tap \"Change date or time\"");
        app.Do("tap \"Find trips\"");
        // Picking another departure moves the existing booking and the page shows the new time.
        var moved = app.Do("tap 11:00");
        Assert.Contains("snackbar: Your booking has been moved to 11:00", moved);
        Assert.Contains($"{Tomorrow:MMMM d, yyyy} 11:00", moved);
    }

    [Fact]
    public async Task Where_to_on_home_opens_the_booking_form_at_its_origin_picker_each_time()
    {
        await using var app = await StartAsync();
        await SignInAsync(app);
        app.Do("go ///Bookings_MyBookings");
        app.Do("go ///Home");
        // The home button lands inside the My Bookings section, because that section was opened
        // first, and goes straight to the origin picker.
        var picker = app.Do("tap \"Where to?\"");
        Assert.Contains("(//Bookings_MyBookings/Bookings_CreateBooking/", picker);
        Assert.Contains("-- popup --", picker);
        var form = app.Do("tap \"Town Centre\"");
        Assert.DoesNotContain("-- popup --", form);
        Assert.Contains("Town Centre", form);
        // Home again from the flyout: the shell shows the same form, still in its section.
        app.Do("flyout");
        app.Do("tap Home");
        // Opening Home from the flyout and tapping again brings the picker back, not the form left
        // filled in.
        Assert.Contains("-- popup --", app.Do("tap \"Where to?\""));
    }

    [Fact]
    public async Task G4_booking_through_zones_asks_to_sign_in_then_pays_by_card()
    {
        await using var app = await StartAsync();
        var ann = await AnnAsync(app);
        Assert.Contains("Town Centre → Hospital", Departures(app));
        // Choosing a departure needs a session, so the first tap only shows a login prompt.
        Assert.Contains("You must be logged in to book.", app.Do("tap 09:00"));
        app.Do("tap Login");
        LogIn(app);
        // After login the same departure is offered again; +£1.50 is the add-on's price.
        Assert.Contains("+ £1.50", app.Do("tap 09:00"));
        app.Do("tap \"Space for a bicycle\"");
        app.Do("tap proceed");
        Assert.Contains("Text me before pickup", Passenger(app));
        app.Do("tap \"Text me\"");
        var summary = app.Do("tap proceed");
        Assert.Contains("Space for a bicycle x 1", summary);
        Assert.Contains("£5.20", summary);
        app.Do("enter \"Promo code\" SAVE10");
        // The 10% promo code lowers £5.20 to £4.68 (5.20 × 0.9).
        Assert.Contains("£4.68", app.Do("tap Apply"));
        app.Do("tap \"Confirm Booking\"");

        // The card page answers unpaid: back on the summary, and nothing is booked.
        Assert.Contains("web: ", app.Do("tap \"PAY WITH CARD\""));
        // The card page returns to the summary while unpaid, and the server has no booking yet.
        Assert.Contains("(PAY WITH CARD)", app.Do("tap web"));
        Assert.Empty((await ann.GetFromJsonAsync<JsonArray>("/api/bookings"))!);

        // Paid (by the test): the booking is made and listed.
        var payment = (await app.Server.GetFromJsonAsync<JsonArray>("/test/payments"))!.Last()!;
        (await app.Server.PostAsync($"/test/payments/{payment["Token"]}/paid", null)).EnsureSuccessStatusCode();
        app.Do("tap \"PAY WITH CARD\"");
        var list = app.Do("tap web");
        Assert.Contains("== My Bookings (//Bookings_MyBookings)", list);
        Assert.Contains("09:00", list);
    }

    [Fact]
    public async Task A_return_booking_takes_the_trip_add_ons_of_each_leg_in_turn()
    {
        await using var app = await StartAsync();
        await SignInAsync(app);
        Departures(app, more: ["tap Return", $"pick ReturnDate {Day}"]);
        app.Do("tap 09:00");
        app.Do("tap 17:15");
        app.Do("tap \"Space for a bicycle\"");
        // After the outbound add-ons, proceed shows the inbound leg's add-ons with nothing ticked,
        // so a choice does not carry across legs.
        Assert.Contains("Space for a bicycle\n[ ]", app.Do("tap proceed"));
        app.Do("tap \"Large case\"");
        app.Do("tap proceed");
        Passenger(app);
        var summary = app.Do("tap proceed");
        // The summary lists the outbound add-on, then the Inbound heading, then the inbound
        // add-on.
        Assert.True(summary.IndexOf("Space for a bicycle x 1") < summary.IndexOf("Inbound") && summary.IndexOf("Inbound") < summary.IndexOf("A large case or pushchair x 1"), summary);
    }

    [Fact]
    public async Task A_booking_add_on_is_charged_for_each_passenger_on_the_summary_and_the_booking()
    {
        // SMS is the only add-on offered, so the add-ons page comes without a guide dog option.
        await using var app = await StartAsync(seed => seed["AddOns"] = new JsonArray(seed["AddOns"]![0]!.DeepClone()));
        await SignInAsync(app);
        Departures(app, more: ["tap \"1 Adult\"", "tap Add Adult", "tap Done"]);
        app.Do("tap 09:00");
        app.Do("tap proceed");
        // The "#2" suffix picks the second passenger's copy of the field.
        app.Do("enter \"First name\"#2 Leo");
        app.Do("enter \"Last name\"#2 Lee");
        Passenger(app);
        app.Do("tap \"Text me\"");
        var summary = app.Do("tap proceed");
        // The SMS add-on is charged per passenger: two at £0.20 make £0.40, inside the £7.40
        // total.
        Assert.Contains("Text me before pickup x 2\n£0.40", summary);
        Assert.Contains("£7.40", summary);
        app.Do("tap \"Confirm Booking\"");
        var payment = (await app.Server.GetFromJsonAsync<JsonArray>("/test/payments"))!.Single()!;
        // The payment the server recorded matches the summary total.
        Assert.Equal(7.4m, (decimal)payment["Amount"]!);
        (await app.Server.PostAsync($"/test/payments/{payment["Token"]}/paid", null)).EnsureSuccessStatusCode();
        app.Do("tap \"PAY WITH CARD\"");
        app.Do("tap web");
        // The saved booking shows the same add-on line, with the amount without a currency sign.
        Assert.Contains("Text me before pickup x 2\n0.40", app.Do("tap \"REF :\""));
    }

    [Fact]
    public async Task G5_legacy_booking_with_a_ticket_to_buy_goes_to_checkout()
    {
        await using var app = await StartAsync(seed =>
        {
            // Fares are off and tickets are on during the flow, so choosing a departure asks for a
            // ticket before payment.
            seed["BookingConfiguration"]!["FaresDuringFlow"] = false;
            seed["BookingConfiguration"]!["TicketsDuringFlow"] = true;
        }, new Dictionary<string, string> { ["settings"] = "[\"FEATURE_BOOKINGS\", \"FEATURE_TICKETS\", \"OPTION_DISABLE_PROFILE_IMAGE\"]" });
        var ann = await SignInAsync(app);
        app.Do("go Bookings_CreateLegacyBooking");
        app.Do("tap \"Select Service\"");
        app.Do("tap Flex");
        app.Do("tap \"Travelling from\"");
        app.Do("tap \"Bus Station\"");
        app.Do("tap \"Travelling to\"");
        app.Do("tap \"General Hospital\"");
        app.Do($"pick OutboundDate {Day}");
        Assert.Contains("Bus Station → General Hospital", app.Do("tap Search"));
        // Next stays disabled until a ticket is added.
        Assert.Contains("(Please select a ticket)", app.Do("tap 09:00"));
        Assert.Contains("(Next)", app.Do("tap \"Add ticket\""));
        Assert.Contains("Northvale Day - Adult", app.Do("tap Next"));
        Assert.Contains("Checkout", app.Do("tap \"Make Payment\""));
        var booking = (await ann.GetFromJsonAsync<JsonArray>("/api/bookings"))!.Single()!;
        // The server writes times as local text without an offset; DateTime equality compares
        // ticks only, so the parsed value equals Tomorrow at 09:00.
        Assert.Equal(Tomorrow.AddHours(9), (DateTime)booking["Pickup"]!["Time"]!);
    }

    [Fact]
    public async Task G6_redeemed_booking_needs_no_payment()
    {
        // The seeded prepaid purchase covers one adult, matching the single passenger type
        // StartAsync keeps.
        await using var app = await StartAsync(seed => seed["Prepaid"]![0]!["Passengers"] = new JsonObject { ["adult"] = 1 });
        var ann = await SignInAsync(app);
        app.Do("go Bookings_MyBookings");
        Assert.Contains("Redeem Booking", app.Do("tap \"Redeem Booking\""));
        // The redeem code and purchase date are entered on the already open form, hence the null
        // route.
        Departures(app, null, "enter \"Redeem code\" PP1001", "pick PurchaseDate 2025-01-15");
        app.Do("tap 09:00");
        app.Do("tap proceed");
        Passenger(app);
        // A redeemed booking costs nothing, and confirming it skips the card page.
        Assert.Contains("£0.00", app.Do("tap proceed"));
        Assert.Contains("== My Bookings (//Bookings_MyBookings)", app.Do("tap \"Confirm Booking\""));
        var booking = (await ann.GetFromJsonAsync<JsonArray>("/api/bookings"))!.Single()!;
        // The booking records the redeem code as its transaction reference.
        Assert.Equal("PP1001", (string)booking["FareDetails"]!["TransactionRef"]!);
    }

    [Fact]
    public async Task G7_trip_is_rated_from_a_push_but_not_without_a_rating()
    {
        await using var app = await StartAsync();
        var (_, id) = await BookedAsync(app);
        // The trip has started.
        (await app.Server.PostAsync($"/test/clock?minutes={(int)(Tomorrow.AddHours(9.5) - DateTime.Now).TotalMinutes}", null)).EnsureSuccessStatusCode();
        // A simulated push whose data asks for a rating of this booking.
        var popup = app.Do($"push title=\"Rate your trip\" body=\"How was it?\" actionView=rateBooking bookingId={id}");
        Assert.Contains($"Booking {id}", popup);
        // Submit stays disabled until a rating is entered.
        Assert.Contains("(Submit, disabled)", popup);
        app.Do("enter Rating 4");
        Assert.Contains("Rating Submitted!", app.Do("tap Submit"));
    }

    /// <summary>Ann, signed in, has searched tomorrow's departures from the town centre to the hospital.</summary>
    static async Task<PhoneApp> SearchedAsync(Action<JsonObject>? change = null)
    {
        var app = await StartAsync(change);
        await SignInAsync(app);
        Departures(app);
        return app;
    }

    [Fact]
    public async Task Session_countdown_runs_and_its_expiry_ends_the_booking()
    {
        await using (var app = await SearchedAsync())
        {
            app.Do("tap 09:00");
            // Gives the countdown time to tick before the screen is read.
            Thread.Sleep(1500);
            Assert.Contains("14 minutes remaining", app.Do("show"));
        }

        // With a session length of zero, the session has already run out by the first tick, so its
        // expiry message appears and OK leaves for My Bookings.
        await using (var app = await SearchedAsync(seed => seed["Settings"]!["SessionMinutes"] = 0))
        {
            app.Do("tap 09:00");
            Thread.Sleep(1500);
            Assert.Contains("Your booking session has expired.", app.Do("show"));
            Assert.Contains("== My Bookings (//Bookings_MyBookings)", app.Do("tap OK"));
        }
    }

    [Fact]
    public async Task Full_departure_is_shown_and_cannot_be_chosen()
    {
        // The seed edit sets one headway's capacity to zero, which shows as Fully Booked.
        await using var app = await SearchedAsync(seed => seed["Regions"]![0]!["Services"]![2]!["Headways"]![0]!["Capacity"] = 0);
        Assert.Contains("Fully Booked", app.Screen);
        var after = app.Do("tap 09:00");
        // Tapping the full departure keeps the departures page and starts no session countdown.
        Assert.Contains("(//Home/Bookings_CreateBooking/Bookings_CreateBooking_Departures) ==", after);
        Assert.DoesNotContain("remaining", after);
    }

    [Fact]
    public async Task Passenger_fields_are_checked_before_the_session_is_saved()
    {
        await using var app = await SearchedAsync();
        app.Do("tap 09:00");
        app.Do("tap proceed");
        app.Do("enter \"First name\" Ann");
        // Each passenger field is checked on proceed, and the form stays open until all pass.
        Assert.Contains("snackbar: Last name is required.", app.Do("tap proceed"));
        app.Do("enter \"Last name\" Lee");
        var refused = Passenger(app, "ann.example.com");
        Assert.Contains("snackbar: Invalid email format.", refused);
        Assert.Contains("Bookings_CreateBooking_CartPassengers) ==", refused);
        // With a valid e-mail, proceed reaches the add-ons page.
        Assert.Contains("Bookings_CreateBooking_CartAddOns) ==", Passenger(app));
    }

    [Fact]
    public async Task Departures_sort_by_departure_arrival_journey_time_and_price()
    {
        await using var app = await StartAsync();
        // Times are minutes after midnight tomorrow: A runs 540 to 590 (50 minutes, price 4), B
        // runs 550 to 580 (30, 5) and C runs 560 to 600 (40, 3).
        static BusStopDepartureBookingItemModel Departure(string id, int departs, int arrives, float price) => new()
        {
            Id = id,
            Pickup = new() { Timings = new() { DepartureTime = Tomorrow.AddMinutes(departs) } },
            DropOff = new() { Timings = new() { ArrivalTime = Tomorrow.AddMinutes(arrives) } },
            Fares = new() { Total = new() { Amount = price } }
        };
        // The view model comes from the app's provider and is filled directly, with no search.
        var departures = PelriTiaApp.serviceProvider.GetRequiredService<DeparturesViewModel>();
        departures.Departures = [Departure("A", 540, 590, 4), Departure("B", 550, 580, 5), Departure("C", 560, 600, 3)];
        // Runs the sort command and reads the ordered ids as one string.
        string Order(BookingSortOptionEntity by)
        {
            departures.SortByCommand.Execute(by);
            return string.Concat(departures.OrderedDepartures.Select(x => x.Id));
        }
        Assert.Equal("ABC", Order(BookingSortOptionEntity.DepartureTime));
        // B arrives at 580, A at 590 and C at 600, so the order is BAC.
        Assert.Equal("BAC", Order(BookingSortOptionEntity.ArrivalTime));
        // Journey times are 30 for B, 40 for C and 50 for A, so the order is BCA.
        Assert.Equal("BCA", Order(BookingSortOptionEntity.TripDuration));
        // Prices are 3 for C, 4 for A and 5 for B, so the order is CAB.
        Assert.Equal("CAB", Order(BookingSortOptionEntity.Price));
    }
}
