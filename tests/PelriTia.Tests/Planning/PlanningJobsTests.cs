/*
 * Drives the journey planner and fare calculator from the phone and checks the rules they rest on:
 * a search needs a destination, the form starts at the current time, recent places keep five
 * without repeats, and routes respect depart-after or arrive-before. Screens are plain text, so
 * Times reads each route's time from the line after its label. OperatorFilterTests builds
 * JourneyPlannerService directly over DispatchProxy fakes of its API and config services, so
 * operator filtering is checked with no phone or server.
 */
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using PelriTia.Models;
using PelriTia.Services;
using PelriTia.Tests.Phone;
using Xunit;

namespace PelriTia.Tests.Planning;

/// <summary>Jobs D1 and D2, run from the phone against the stand-in server, and the rules the journey planner rests on.</summary>
[Collection(PhoneCollection.Name)]
public class PlanningJobsTests
{
    /// <summary>Tomorrow, when the buses run from early morning whatever the hour of the test.</summary>
    static readonly string Tomorrow = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    /// <summary>A new phone in the Northvale region, at the market square.</summary>
    static async Task<PhoneApp> StartAsync()
    {
        // The phone reports this position, which "Use current location" later gives as the origin.
        var app = await PhoneApp.StartAsync(options: new() { Location = new(54.5752, -1.2315) });
        // A region is chosen first, since the shell sends a phone without one back to the region
        // choice.
        app.Do("tap Northvale");
        return app;
    }

    /// <summary>Opens a place field's popup, types part of a name and taps the place it finds.</summary>
    static string Choose(PhoneApp app, string field, string typed, string place)
    {
        app.Do($"tap {field}");
        // Asserts the place is offered before tapping it, so a missing suggestion fails here with
        // the popup's text.
        Assert.Contains(place, app.Do($"enter \"\" {typed}"));
        return app.Do($"tap {place}");
    }

    /// <summary>The times listed under each route's "Departs:" or "Arrives:".</summary>
    static List<TimeSpan> Times(string screen, string label)
    {
        // Trimming spaces, dashes and '\r' turns list lines such as "  - Departs:" into the bare
        // label.
        var lines = screen.Split('\n').Select(l => l.Trim(' ', '-', '\r')).ToList();
        // The line after each label is parsed as a time, e.g. "Departs:" then "09:12" gives 09:12.
        return lines.Select((l, i) => (l, i)).Where(x => x.l == label).Select(x => TimeSpan.Parse(lines[x.i + 1], CultureInfo.InvariantCulture)).ToList();
    }

    [Fact]
    public async Task D1_plan_between_two_typed_places_and_open_a_route_but_not_without_a_destination()
    {
        await using var app = await StartAsync();
        var form = app.Do("go ///JourneyPlanner");
        // The form's prefilled date and time are joined and parsed as one value.
        var now = DateTime.ParseExact(Regex.Match(form, @"<date: (\S+)>").Groups[1].Value + Regex.Match(form, @"<time: (\d\d:\d\d)>").Groups[1].Value, "yyyy-MM-ddHH:mm", CultureInfo.InvariantCulture);
        // Leaves room for the form showing whole minutes and for the time the test takes.
        Assert.InRange(DateTime.Now - now, TimeSpan.Zero, TimeSpan.FromMinutes(2));
        Choose(app, "Travelling from", "cinema", "Northvale Cinema");
        var refused = app.Do("tap Search for routes");
        // No search is made: the refusal is a snackbar and the results page is not opened.
        Assert.Contains("> snackbar: The Destination field is required.", refused);
        Assert.DoesNotContain("JourneyPlanner_Results", refused);

        Choose(app, "Travelling to", "univ", "University Library");
        app.Do($"pick date {Tomorrow}");
        app.Do("pick time 09:00");
        var results = app.Do("tap Search for routes");
        Assert.Contains("(//JourneyPlanner/JourneyPlanner_Results)", results);
        // The header gives both full place descriptions with "to" between them on its own line.
        Assert.Contains("Northvale Cinema, High Street, Northvale\nto\nNorthvale University Library, Campus, Northvale", results);
        Assert.Equal(3, Times(results, "Departs:").Count);

        // Tapping the first "Departs:" label opens that route's detail.
        var detail = app.Do("tap Departs:");
        Assert.Contains("JourneyPlanner_Results_Detail", detail);
        Assert.Contains("Walk to Market Square", detail);
        Assert.Contains("Northvale Buses", detail);
    }

    [Fact]
    public async Task D2_fares_for_two_zones_passengers_and_a_return_but_not_without_a_destination_zone()
    {
        await using var app = await StartAsync();
        app.Do("go ///FareCalculator");
        app.Do("tap Travelling from");
        app.Do("tap Town Centre");
        app.Do("tap Add a passenger");
        app.Do("tap Add Adult");
        app.Do("tap Add Adult");
        app.Do("tap Add Child");
        // Two adults and a child show as the first fare type's count, the rest as "others".
        Assert.Contains("2 Adult and 1 others", app.Do("tap Done"));
        app.Do($"pick date {Tomorrow}");
        app.Do("tap Return");
        app.Do("tap Returning");
        var refused = app.Do("tap Calculate fare");
        Assert.Contains("> snackbar: The DestinationZone field is required.", refused);
        Assert.DoesNotContain("FareCalculator_Results", refused);

        app.Do("tap Travelling to");
        app.Do("tap Hospital");
        var fares = app.Do("tap Calculate fare");
        Assert.Contains("(//FareCalculator/FareCalculator_Results)", fares);
        Assert.Contains("Town Centre - Hospital", fares);
        // 2 × £3.50 = £7.00 plus 1 × £1.70, £8.70 in all.
        Assert.Contains("2 x Adult @ £3.50\n£7.00\n1 x Child @ £1.70\n£1.70", fares);
        Assert.Contains("£8.70", fares);
        // Passing the screen as the message shows it whole if the order check fails.
        Assert.True(fares.IndexOf("Outbound") < fares.IndexOf("Return Journey"), fares);
    }

    [Fact]
    public async Task Recent_places_newest_first_at_most_five_without_repeats()
    {
        await using var app = await StartAsync();
        // Called on the app's own service, not through a page.
        var planner = PelriTiaApp.serviceProvider.GetRequiredService<IJourneyPlannerService>();
        // Seven adds, the last repeating p2: the list keeps the five newest distinct places, 6
        // down to 2, the repeat neither duplicates nor moves p2, and p1 falls out.
        foreach (var n in new[] { 1, 2, 3, 4, 5, 6, 2 })
            await planner.AddFav(new Prediction { place_id = $"p{n}", description = $"Place {n}" });
        app.Do("go ///JourneyPlanner");
        var popup = app.Do("tap Travelling from");
        Assert.Contains("- Recent places\n  - Place 6\n  - Place 5\n  - Place 4\n  - Place 3\n  - Place 2\n", popup);
        Assert.DoesNotContain("Place 1", popup);
    }

    [Theory]
    [InlineData("Depart after", "Departs:")]
    [InlineData("Arrive before", "Arrives:")]
    public async Task Routes_depart_after_or_arrive_before_the_chosen_time(string choice, string label)
    {
        await using var app = await StartAsync();
        app.Do("go ///JourneyPlanner");
        app.Do("tap Travelling from");
        app.Do("tap Use current location");
        Choose(app, "Travelling to", "airport", "Airport Terminal");
        app.Do($"tap {choice}");
        app.Do($"pick date {Tomorrow}");
        app.Do("pick time 12:00");
        var times = Times(app.Do("tap Search for routes"), label);
        // Without this, Assert.All would pass on an empty list.
        Assert.NotEmpty(times);
        // Both bounds include 12:00 itself.
        Assert.All(times, t => Assert.True(choice == "Depart after" ? t >= TimeSpan.FromHours(12) : t <= TimeSpan.FromHours(12), $"{t}"));
    }
}

/// <summary>The journeyPlanner_operators setting: routes run by a listed operator are kept, the rest dropped, all shown when none is run by one.</summary>
public class OperatorFilterTests
{
    /// <summary>Answers each call of <typeparamref name="T"/> with <see cref="Answer"/>.</summary>
    public class Fake<T> : DispatchProxy
    {
        /// <summary>
        /// Set by With before the proxy is handed out.
        /// </summary>
        public Func<MethodInfo, object> Answer = null!;

        /// <summary>
        /// Ignores the arguments: every call returns Answer for the method called.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args) => Answer(method);

        public static T With(Func<MethodInfo, object> answer)
        {
            // DispatchProxy.Create returns the proxy typed as T; the cast through object reaches
            // its Fake<T> side to set Answer.
            var fake = DispatchProxy.Create<T, Fake<T>>();
            ((Fake<T>)(object)fake!).Answer = answer;
            return fake;
        }
    }

    /// <summary>
    /// The first step has no transit details, as a walk would not, so the filter must find the
    /// operator on a later step; the summary names the operator so the kept routes can be read
    /// back.
    /// </summary>
    static Route RunBy(string agency) => new()
    {
        summary = agency,
        legs = [new Leg { steps = [new Step(), new Step { transit_details = new Transit_Details { line = new Line { agencies = [new Agency { name = agency }] } } }] }]
    };

    /// <summary>
    /// An empty setting keeps both routes, a listed operator keeps only its routes, and a listed
    /// operator that runs none leaves all shown.
    /// </summary>
    [Theory]
    [InlineData("", "Northvale Buses,Southmere Coaches")]
    [InlineData("Southmere Coaches", "Southmere Coaches")]
    [InlineData("Hillside Taxis", "Northvale Buses,Southmere Coaches")]
    public async Task Routes_kept_by_operator(string operators, string kept)
    {
        var directions = new DirectionsRequestRespModel { routes = [RunBy("Northvale Buses"), RunBy("Southmere Coaches")] };
        // Every API call returns the same two routes, whatever the request.
        var api = Fake<IAPIService>.With(_ => Task.FromResult(directions));
        // RemoveEmptyEntries turns the empty setting into an empty list rather than one empty
        // name.
        var config = Fake<IFirebaseConfigService>.With(_ => operators.Split(',', StringSplitOptions.RemoveEmptyEntries).ToList());
        var planner = new JourneyPlannerService(api, null, config);

        // The arguments only shape the request; the fake's answer decides the routes.
        var result = await planner.RequestDirections("place_id:a", "place_id:b", DateTime.Today, TimeSpan.FromHours(9), "departure_time", "fewer_transfers");
        Assert.Equal(kept, string.Join(",", result.routes.Select(r => r.summary)));
    }
}
