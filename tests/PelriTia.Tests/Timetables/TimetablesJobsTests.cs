/*
 * Acceptance tests drive the phone app by text commands through `app.Do`, which returns the screen
 * as text, and talk to the server's HTTP API directly to set its clock or create data.
 * `StartAsync` starts each test on a fresh phone in the Northvale region, optionally with the
 * server clock moved to 12:10 today. `Awaiting` polls the screen for changes that arrive late, and
 * `OpenX1` and `SignInAsync` share the navigation several tests need. `ServiceSearchTests` checks
 * the static `MapService.Search` matcher against one in-memory service, with no phone involved.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using MibeNo;
using PelriTia.Services;
using PelriTia.Tests.Phone;
using PelriTia.Views.Services;
using Xunit;

namespace PelriTia.Tests.Timetables;

/// <summary>Jobs C1-C6 and H2, run from the phone against the stand-in server.</summary>
[Collection(PhoneCollection.Name)]
public class TimetablesJobsTests
{
    /// <summary>
    /// The account `SignInAsync` registers and then logs in with, both on the phone and through its
    /// own HTTP client.
    /// </summary>
    const string Email = "bo@example.com", Password = "secret1";

    /// <summary>A new phone in the Northvale region; <paramref name="atNoon"/> sets the server's clock to 12:10 today, when buses are out.</summary>
    static async Task<PhoneApp> StartAsync(bool atNoon = false)
    {
        var app = await PhoneApp.StartAsync();
        var now = DateTime.Now;
        // Whole minutes from now until 12:10 today, sent as the clock offset: at 09:00 it is 190,
        // at 15:00 it is -170, and a fractional 189.5 is truncated to 189 by the int cast.
        var noon = (int)(now.Date.AddHours(12).AddMinutes(10) - now).TotalMinutes;
        if (atNoon)
            (await app.Server.PostAsync($"/test/clock?minutes={noon}", null)).EnsureSuccessStatusCode();
        // The clock is moved before the region is tapped, so anything loaded on that tap is
        // requested under the shifted time.
        app.Do("tap Northvale");
        return app;
    }

    /// <summary>The map service hands its changes on in batches every half second; the screen is looked at until it shows them.</summary>
    static string Awaiting(PhoneApp app, Func<string, bool> shown)
    {
        // At most 20 checks 250 ms apart, about five seconds or ten of the map service's
        // half-second batches.
        for (var i = 0; i < 20 && !shown(app.Screen); i++)
        {
            Thread.Sleep(250);
            // Re-renders so that `app.Screen` reflects anything that arrived during the sleep.
            app.Do("show");
        }
        // On timeout the assertion message is the last screen seen, which shows what was on it
        // instead.
        Assert.True(shown(app.Screen), app.Screen);
        return app.Screen;
    }

    /// <summary>The X1's page, opened from the services list, once its outbound route is listed.</summary>
    static string OpenX1(PhoneApp app)
    {
        app.Do("go ///Services");
        app.Do("tap X1");
        // The page counts as open only once the outbound route has loaded far enough to list its
        // terminus.
        return Awaiting(app, screen => screen.Contains("Airport Terminal"));
    }

    [Fact]
    public async Task C1_search_favourite_first_and_open_a_service()
    {
        await using var app = await StartAsync();
        app.Do("go ///Services");
        // Searching narrows the list to the X1 and leaves out the 12.
        var found = app.Do("enter Enter Airport");
        Assert.Contains("- X1", found);
        Assert.DoesNotContain("- 12", found);
        app.Do("enter Enter 12");
        Assert.Contains("> snackbar: Added to Favourites", app.Do("tap Favourite"));
        Assert.Contains("No match found for \"zzz\"", app.Do("enter Enter zzz"));
        var all = app.Do("tap Clear search");
        // Position in the text shows grouping: the 12 must fall after the Favourites heading and
        // before the All heading.
        Assert.True(all.IndexOf("- Favourites") < all.IndexOf("- 12") && all.IndexOf("- 12") < all.IndexOf("- All"), "favourites first");
        Assert.Contains("(//Services/Service)", app.Do("tap X1"));
    }

    [Fact]
    public async Task C2_route_and_direction_of_a_service()
    {
        await using var app = await StartAsync(atNoon: true);
        var outbound = OpenX1(app);
        // Outbound lists its stops from Bus Station to Airport Terminal.
        Assert.True(outbound.IndexOf("Bus Station") < outbound.IndexOf("Airport Terminal"));
        app.Do("tap Inbound");
        // After the direction tap, the same two stops must appear in the reverse order.
        Awaiting(app, screen => screen.Contains("(Outbound)") && screen.IndexOf("Airport Terminal") < screen.IndexOf("Bus Station"));
    }

    [Fact]
    public async Task C3_departures_for_the_service_and_direction_then_all()
    {
        await using var app = await StartAsync(atNoon: true);
        OpenX1(app);
        // A stop opened from a service page shows only that service's departures in that
        // direction, so Flex and the Bus Station terminus are absent.
        var x1 = app.Do("tap Market Square");
        Assert.Contains("Showing for the X1", x1);
        Assert.Contains("Airport Terminal", x1);
        Assert.DoesNotContain("Flex", x1);
        Assert.DoesNotContain("Bus Station", x1);
        // Dropping the filter brings back other services and the other direction.
        var all = app.Do("tap Show all departures");
        Assert.Contains("- Flex", all);
        Assert.Contains("Bus Station", all);
        Assert.Contains("Bus On Time", all);
    }

    [Fact]
    public async Task C4_a_live_departure_tracks_its_bus_and_shows_the_vehicle()
    {
        await using var app = await StartAsync(atNoon: true);
        OpenX1(app);
        app.Do("tap University");
        app.Do("tap Bus On Time");
        // The vehicle button appears only once tracking has produced something to show, hence the
        // wait.
        Awaiting(app, screen => screen.Contains("(Vehicle details)"));
        var vehicle = app.Do("tap Vehicle details");
        Assert.Contains("-- popup --", vehicle);
        Assert.Contains("#NV-", vehicle);
        Assert.Contains("Vehicle Status", vehicle);
    }

    [Fact]
    public async Task A_live_bus_tapped_on_a_stops_departures_is_shown_also_after_another_was_tracked()
    {
        await using var app = await StartAsync(atNoon: true);
        OpenX1(app);
        app.Do("tap University");
        app.Do("tap Bus On Time");
        Awaiting(app, screen => screen.Contains("Bus here"));
        app.Do("go ///Home");
        // Opens a different stop's departures directly by its route and stop code after a bus was
        // already tracked.
        app.Do("go BusStopDeparturesAll?AtcoCode=NV0002");
        app.Do("tap Bus On Time");
        // The newly tapped Flex bus must be the one shown, with its own vehicle button and
        // position, not the earlier X1.
        Awaiting(app, screen => screen.Contains("\nFlex\n") && screen.Contains("(Vehicle details)") && screen.Contains("Bus here"));
    }

    [Fact]
    public async Task C5_home_shows_bookings_tickets_news_and_favourites()
    {
        await using var app = await StartAsync();
        var bo = await SignInAsync(app);
        var flex = await app.Server.GetFromJsonAsync<JsonObject>($"/api/bookings/times?lineId=150&pickupAtcocode=NV0001&dropoffAtcocode=NV0003&date={DateTime.Today.AddDays(1):yyyy-MM-dd}");
        // The first offered trip supplies both the departure time and the journey id for the
        // booking.
        var trip = flex!["Items"]![0]!;
        (await bo.PostAsJsonAsync("/api/bookings", new
        {
            Objects = new[] { new { Date = (DateTime)trip["DepartureTime"]!, PickupAtcocode = "NV0001", DropoffAtcocode = "NV0003", LineId = 150, Passengers = 1, Direction = "Outbound", Service = new { VehicleJourneyId = (int)trip["VehicleJourneyId"]! } } }
        })).EnsureSuccessStatusCode();
        (await bo.PostAsJsonAsync("/api/cart/items", new { TicketFareId = 41, Quantity = 1 })).EnsureSuccessStatusCode();
        (await bo.PostAsync("/api/cart/pay-free", null)).EnsureSuccessStatusCode();
        // The first ticket's code is read back so that it can be activated, which the home page
        // then offers as an open ticket.
        var code = (string)(await bo.GetFromJsonAsync<JsonObject>("/api/my/tickets"))!["Objects"]![0]!["TicketCode"];
        (await bo.PostAsJsonAsync("/api/my/tickets/activate", new { UniqueCode = code })).EnsureSuccessStatusCode();

        var home = app.Do("go ///Home");
        Assert.Contains("Community Pass", home);
        Assert.Contains("(Open Ticket)", home);
        Assert.Contains("New zero-emission buses", home);
        // Tapping the booking reference opens the booking page.
        Assert.Contains("(//Home/Booking)", app.Do("tap REF :"));
    }

    [Fact]
    public async Task C6_favourite_service_and_stop_kept_on_the_phone()
    {
        await using var app = await StartAsync();
        app.Do("go ///Services");
        app.Do("enter Enter Flex");
        app.Do("tap Favourite");
        app.Do("go BusStopDeparturesAll?AtcoCode=NV0005");
        Assert.Contains("> snackbar: Added to Favourites", app.Do("tap Favourite"));

        // A restart must keep both favourites, so they are stored on the phone.
        app.Restart();
        var home = app.Do("go ///Home");
        // Each search starts at its section heading so the match is counted only in that section.
        Assert.Contains("- Flex", home[home.IndexOf("Favourite Bus Services")..]);
        Assert.Contains("- University", home[home.IndexOf("Favourite Stop")..]);
    }

    [Fact]
    public async Task H2_news_card_opens_its_link()
    {
        await using var app = await StartAsync();
        // Tapping the news card hands its link to the browser.
        Assert.Contains("> browser: https://www.northvale-buses.example/news/zero-emission", app.Do("tap New zero-emission buses"));
    }

    [Fact]
    public async Task Departures_refresh_drops_the_ones_gone()
    {
        await using var app = await StartAsync(atNoon: true);
        var before = app.Do("go BusStopDeparturesAll?AtcoCode=NV0002");
        Assert.Contains("12:21", before);
        (await app.Server.PostAsync("/test/clock?minutes=60", null)).EnsureSuccessStatusCode();
        Assert.DoesNotContain("12:21", app.Do("refresh"));
        // After the refresh the page's view model must also report that it no longer needs
        // refreshing.
        Assert.False(((BusStopDeparturesViewModel)Shell.Current.CurrentPage.BindingContext).NeedsFrefreshing);
    }

    /// <summary>Bo has an account on the server and signs in on the phone; returns his own calls to the server.</summary>
    static async Task<HttpClient> SignInAsync(PhoneApp app)
    {
        await app.RegisterAsync(Email, Password, "Bo", "Li");
        app.Do("go ///Main");
        app.Do("tap Sign in");
        app.LogIn(Email, Password);
        // Returns a separate HTTP client signed in as Bo, for API calls made outside the phone.
        return await app.SignedInClientAsync(Email, Password);
    }
}

/// <summary>The services search: a service is found by its name, description or any stop it calls at, ignoring case and spaces.</summary>
public class ServiceSearchTests
{
    /// <summary>
    /// One service whose only stop is Park Road in the Northvale locality.
    /// </summary>
    static readonly ServiceItem X1 = new()
    {
        LineName = "X1",
        Description = "Town - Airport",
        Journeys = [new TripJourney { Items = [new JourneyItem { Stop = new StopItem { Id = "A", Name = "Park Road", Locality = "Northvale" } }] }],
    };

    /// <summary>
    /// The first term matches only when the stop's locality and name are read together with case
    /// and spaces ignored; "Riverside" appears nowhere in the item.
    /// </summary>
    [Theory]
    [InlineData("north vale PARK road", true)]
    [InlineData("Riverside", false)]
    public void Matches_name_description_or_stop(string term, bool found) => Assert.Equal(found, MapService.Search(X1, term));
}
