/*
 * Tests DMSData, built by deserialising a region import written as JSON text, against the app's
 * queries: services by ticket machine code and operating period, departures in a window or before
 * and after a time, trip lookup, day-of-week rules, stop times along a journey, and a MemoryPack
 * round trip. Svc and Dep write one service and its departures, and Data wraps them in a region
 * and builds the DMSData. Times are taken relative to DateTime.Today, so only the day-of-week
 * theory depends on when the tests run.
 */
using System.Text.Json;
using MemoryPack;
using MibeNo;
using Xunit;

namespace PelriTia.Tests;

public class DMSDataTests
{
    /// <summary>
    /// Written as every service's UpdatedDate, so LineIdUpdates can be compared with it.
    /// </summary>
    static readonly DateTime Updated = new(2024, 5, 6, 7, 8, 9);

    /// <summary>
    /// Local time today, e.g. T(8, 5) is 08:05.
    /// </summary>
    static DateTime T(int h, int m = 0) => DateTime.Today.AddHours(h).AddMinutes(m);

    /// <summary>
    /// A quoted JSON string of midnight d days from today in sortable format, ready to splice in as
    /// a value; Day(-1) is yesterday.
    /// </summary>
    static string Day(int d) => $"\"{DateTime.Today.AddDays(d):s}\"";

    // A region's import as the server sends it (JSON), read as the app reads it.
    static DMSData Data(params string[] services) => new(JsonSerializer.Deserialize<DataImportRegionModel>(
        $$"""{"Region":{"Id":1,"Name":"R"},"Objects":[{{string.Join(",", services)}}]}"""));

    // One service running pattern 7: A, 5 min to B, wait 1 min, 120 s to C (a ghost stop).
    // The operating period runs from today + from to today + to (days; null = open-ended).
    static string Svc(int line, string tmc, int from, int? to, params string[] deps) => $$"""
        {"Service":{"Id":{{line}},"LineId":{{line}},"LineName":"L{{line}}","TicketMachine":{"Code":"{{tmc}}"},
         "OperatingPeriodStart":{{Day(from)}},"OperatingPeriodEnd":{{(to is int t ? Day(t) : "null")}},
         "UpdatedDate":"{{Updated:s}}","Departures":[{{string.Join(",", deps)}}]},
         "Journeys":[{"Id":7,"Direction":"Outbound","Items":[
           {"From":{"Id":"A"},"To":{"Id":"B"},"Timing":5,"TimingUnit":"Minutes"},
           {"From":{"Id":"B"},"To":{"Id":"C"},"Timing":120,"WaitTime":1,"WaitTimeUnit":"Minutes"}]}],
         "Events":[],"Stops":[{"Id":"A","Name":"Alpha"},{"Id":"B","Name":"Beta"},{"Id":"C","Name":"Gamma","StopType":"GHO"}]}
        """;

    /// <summary>
    /// The date part is fixed and only the time of day counts: K2 gets "08:00" back inside T(8) to
    /// T(9). Journey 7 ties it to the pattern in Svc, and the journey code is "J" plus the id.
    /// </summary>
    static string Dep(int id, string time, string days = "MondayToSunday") =>
        $$"""{"Id":"{{id}}","DepartureTime":"2000-01-01T{{time}}:00","Journey":7,"Days":["{{days}}"],"JourneyCode":"J{{id}}"}""";

    /// <summary>
    /// Service 12 answers to two codes and runs at 08:00, 09:00 and 10:00; service 30 runs at
    /// 08:30; both began yesterday with no end.
    /// </summary>
    static DMSData Two() => Data(
        Svc(12, "12,12A", -1, null, Dep(1, "08:00"), Dep(2, "09:00"), Dep(3, "10:00")),
        Svc(30, "30", -1, null, Dep(4, "08:30")));

    static string Ids(List<DriverTrip> trips) => string.Join(",", trips.Select(t => t.Departure.Id));

    [Fact]
    public void K1_ImportAnswersServiceQueries()
    {
        var dms = Data(Svc(12, "12,12A", -1, null), Svc(30, "30", -1, 1), Svc(40, "40", 1, null));
        Assert.True(dms.HasData());
        Assert.False(Data().HasData());
        Assert.Equal(new[] { "L12", "L30" }, dms.GetServices().Select(s => s.LineName));
        Assert.Equal(12, dms.GetService("12A").LineId);
        Assert.Equal(30, dms.GetService(new TicketMachine { Code = "x,30" }).LineId);
        Assert.Equal(new[] { 12, 30, 40 }, dms.LineIds());
        Assert.Equal(Tuple.Create(40, Updated), dms.LineIdUpdates()[2]);
    }

    [Fact]
    public void K2_JourneysEarlierLaterAndTrip()
    {
        var dms = Two();
        // Both ends are inclusive and the services are merged by time: 08:00 (1), 08:30 (4), 09:00
        // (2).
        Assert.Equal("1,4,2", Ids(dms.GetJourneysAsync(T(8), T(9))));
        // take counts per service: one each, newest first back in time, soonest first forward.
        Assert.Equal("4,1", Ids(dms.GetEarlierJourneys(T(9))));
        // Strictly after 08:00, one per service: 30's 08:30, then 12's 09:00.
        Assert.Equal("4,2", Ids(dms.GetLaterJourneys(T(8))));
        // With take 2 service 12 gives 09:00 and 10:00 while 30 has only 08:30; merged by time
        // that is 4, 2, 3.
        Assert.Equal("4,2,3", Ids(dms.GetLaterJourneys(T(8), take: 2)));
        Assert.Equal("2", Ids(dms.FindTrip("12,12A", 7, 2, null)));
    }

    [Fact]
    public void K3_SavedAndLoadedDataGivesTheSameAnswers()
    {
        var dms = Two();
        var loaded = MemoryPackSerializer.Deserialize<DMSData>(MemoryPackSerializer.Serialize(dms));
        Assert.Equal(Answers(dms), Answers(loaded));
    }

    /// <summary>
    /// Every kind of answer, stop times included, goes into one string, so one Assert.Equal
    /// compares them all.
    /// </summary>
    static string Answers(DMSData d) => string.Join("|", d.HasData(), string.Join(",", d.LineIds()),
        string.Join(",", d.LineIdUpdates()), d.GetService("12A").LineName, d.GetStop("B").Name,
        Ids(d.GetJourneysAsync(T(0), T(23))), Ids(d.GetLaterJourneys(T(8))), Ids(d.FindTrip("12,12A", 7, null, "J3")),
        string.Join(",", d.GetJourneysAsync(T(9), T(9))[0].Departure.Journey.Items.Select(i => $"{i.Stop.Name}@{i.ArrivalTime:t}")));

    /// <summary>
    /// A period from -2 to 0 ends at today's midnight and is dropped, as is one starting tomorrow.
    /// </summary>
    [Theory]
    [InlineData(-1, null, true)]
    [InlineData(-1, 1, true)]
    [InlineData(1, null, false)]
    [InlineData(-2, 0, false)]
    public void ServicesMustCoverTheWholeWindow(int from, int? to, bool listed) =>
        Assert.Equal(listed, Data(Svc(12, "12", from, to)).GetServices().Count == 1);

    public static TheoryData<JourneyDaysEnum> AllDays => new(Enum.GetValues<JourneyDaysEnum>());

    [Theory, MemberData(nameof(AllDays))]
    public void DeparturesRunOnlyOnTheirDays(JourneyDaysEnum days)
    {
        string d = days.ToString(), today = DateTime.Today.DayOfWeek.ToString();
        // The expected result from the enum name: ranges as listed, a "Not" name excludes the day
        // after the prefix, and any other name is that single day.
        bool runs = d switch
        {
            "MondayToSunday" => true,
            "MondayToSaturday" => today != "Sunday",
            "MondayToFriday" => today is not ("Saturday" or "Sunday"),
            "Weekend" => today is "Saturday" or "Sunday",
            _ => d.StartsWith("Not") ? d[3..] != today : d == today,
        };
        var dms = Data(Svc(12, "12", -1, null, Dep(1, "08:00", d)));
        Assert.Equal(runs, dms.GetJourneysAsync(T(0), T(23)).Count == 1);
    }

    [Fact]
    public void QueryTimeIsInTheWindowButNeitherEarlierNorLater()
    {
        // A departure exactly at the query time is neither earlier nor later, yet a zero-width
        // window at that time includes it.
        var dms = Data(Svc(12, "12", -1, null, Dep(1, "08:00")));
        Assert.Empty(dms.GetEarlierJourneys(T(8)));
        Assert.Empty(dms.GetLaterJourneys(T(8)));
        Assert.Equal("1", Ids(dms.GetJourneysAsync(T(8), T(8))));
    }

    [Theory]
    [InlineData("12", 12)]
    [InlineData("12A", 12)]
    [InlineData("30", 30)]
    [InlineData("2", null)]
    public void ServiceIsFoundByAnyOfItsCommaSeparatedCodes(string tmc, int? line)
    {
        // Codes match whole: "2" finds nothing though "12" contains it.
        var dms = Data(Svc(12, "12,12A", -1, null), Svc(30, "30", -1, null));
        Assert.Equal(line, dms.GetService(tmc)?.LineId);
        Assert.Equal(line, dms.GetService(new List<string> { "x", tmc })?.LineId);
    }

    /// <summary>
    /// An unknown departure id or journey code falls back to all of service 12's trips on pattern
    /// 7; the bare code "12" finds none here; a null code spans both services.
    /// </summary>
    [Theory]
    [InlineData("12,12A", null, "J3", "3")]
    [InlineData("12,12A", 99, null, "1,2,3")]
    [InlineData("12,12A", null, "J9", "1,2,3")]
    [InlineData("12", 2, null, "")]
    [InlineData(null, null, null, "1,2,3,4")]
    public void FindTripFallsBackToEveryTripOnTheRoute(string? machineCode, int? departureId, string? journeyCode, string ids) =>
        Assert.Equal(ids, Ids(Two().FindTrip(machineCode, 7, departureId, journeyCode)));

    [Fact]
    public void TripTimesAddRunAndWaitTimesAndAGhostStopNeverEndsATrip()
    {
        var dms = Two();
        var items = dms.GetJourneysAsync(T(8), T(8))[0].Departure.Journey.Items;
        Assert.Equal("A,B,C", string.Join(",", items.Select(i => i.Stop.Id)));
        // A at 08:00, B 5 minutes on at 08:05, left after the 1-minute wait at 08:06, and the 120
        // seconds reach C at 08:08.
        Assert.Equal(new[] { T(8), T(8, 5), T(8, 8) }, items.Select(i => i.ArrivalTime));
        Assert.Equal(T(8, 6), items[1].DepartureTime);
        // C is a ghost stop, so B, the last real stop, ends the trip.
        Assert.True(items[0].IsStart && items[1].IsEnd && !items[2].IsEnd);
        // The times are the trip's own: the route's stops, listed when no bus is chosen, have none.
        Assert.All(dms.GetService("12").Journeys[0].Items, i => Assert.Equal(DateTime.MinValue, i.DepartureTime));
    }
}
