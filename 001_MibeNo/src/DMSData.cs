/*
 * Holds one imported region's stops and services and answers time-window queries for driver trips.
 * The import constructor flattens stops across all objects, deduplicates them by Id and indexes
 * them in StopsLookup. It then hands that index to each ServiceItem, so stops must be built before
 * services. Each journey query first keeps services whose operating period covers the whole
 * window, then filters active departures by time and converts each one to a DriverTrip. MemoryPack
 * also persists the private fields, so a deserialized instance can answer the same queries.
 */
using MemoryPack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace MibeNo
{
    [MemoryPackable]
    public partial class DMSData : IDMSData
    {
        [MemoryPackInclude]
        private DataImportRegionModel OriginalData;

        [MemoryPackInclude]
        private RegionModel Region;

        [MemoryPackInclude]
        private List<ServiceItem> Services;

        [MemoryPackInclude]
        public List<StopItem> Stops { get; private set; }

        [MemoryPackInclude]
        public Dictionary<string, StopItem> StopsLookup { get; private set; }

        /// <summary>
        /// MemoryPack uses this on deserialization; members are then filled from the serialized
        /// state rather than rebuilt from OriginalData.
        /// </summary>
        [MemoryPackConstructor]
        public DMSData()
        {
        }

        public DMSData(DataImportRegionModel d)
        {
            // A null import leaves every member null, so HasData returns false.
            if (d != null)
            {
                OriginalData = d;
                Region = d.Region;

                // DistinctBy keeps the first stop seen for each Id; without it, ToDictionary below
                // would throw on a stop shared by two objects.
                Stops = d.Objects
                .SelectMany(x => x.Stops)
                .DistinctBy(x => x.Id)
                    .Select(x => new StopItem(x)).ToList();

                StopsLookup = Stops.ToDictionary(s => s.Id);

                // Each service receives the shared lookup, so StopsLookup must exist before this
                // line.
                Services = d.Objects.Select(x => new ServiceItem(x, StopsLookup)).ToList();
            }
        }

        /// <summary>
        /// Both ends are exclusive, so the earlier and later queries do not return a departure
        /// exactly at the reference time.
        /// </summary>
        private static IEnumerable<DepartureItem> DeparturesInDateRange(ServiceItem x, DateTime startDate, DateTime endDate) =>
        x.Departures.Where(d => d.IsActiveDay && d.DepartureTime > startDate && d.DepartureTime < endDate);
        private static IEnumerable<DepartureItem> DeparturesInAndIncludingDateRange(ServiceItem x, DateTime startDate, DateTime endDate) =>
          x.Departures.Where(d => d.IsActiveDay && d.DepartureTime >= startDate && d.DepartureTime <= endDate);

        /// <summary>
        /// Keeps a service only if its period covers the entire window. For a 08:00–09:00 window, a
        /// service starting at 07:00 with no end date passes and one starting at 08:30 does not. A
        /// null Services gives an empty list.
        /// </summary>
        private List<ServiceItem> ServicesInAndIncludingDateRange(DateTime start, DateTime end) => Services?.Where(x => start >= x.OperatingPeriodStart && end <= (x.OperatingPeriodEnd ?? DateTime.MaxValue)).ToList() ?? [];

        /// <summary>
        /// The default window runs from 20 minutes ago to one hour ahead, with inclusive bounds;
        /// the merged trips are sorted by departure time across all services.
        /// </summary>
        public List<DriverTrip> GetJourneysAsync(DateTime? start = null, DateTime? end = null)
        {
            DateTime startDate = start ?? DateTime.Now.AddMinutes(-20);
            DateTime endDate = end ?? DateTime.Now.AddHours(1);

            return ServicesInAndIncludingDateRange(startDate, endDate)
                .SelectMany(x =>
                {
                    List<DriverTrip> DriveTrips = [];
                    foreach (DepartureItem d in DeparturesInAndIncludingDateRange(x, startDate, endDate).OrderBy(d => d.DepartureTime))
                        DriveTrips.Add(DriverTrip.Convert(x, d));
                    return DriveTrips;
                })
    .OrderBy(dt => dt.Departure.DepartureTime)
    .ToList();
        }

        /// <summary>
        /// Looks back 24 hours and takes up to take latest departures per service, so three
        /// matching services with take = 1 return up to three trips, newest first.
        /// </summary>
        public List<DriverTrip> GetEarlierJourneys(DateTime date, int take = 1)
        {
            DateTime startDate = date.AddHours(-24);
            DateTime endDate = date;

            return ServicesInAndIncludingDateRange(startDate, endDate)
            .SelectMany(x =>
            {
                List<DriverTrip> DriveTrips = [];
                foreach (DepartureItem d in DeparturesInDateRange(x, startDate, endDate).OrderByDescending(d => d.DepartureTime).Take(take))
                    DriveTrips.Add(DriverTrip.Convert(x, d));
                return DriveTrips;
            })
            .OrderByDescending(d => d.Departure.DepartureTime)
            .ToList();
        }

        /// <summary>
        /// Mirrors GetEarlierJourneys: the next take departures per service within 24 hours,
        /// earliest first.
        /// </summary>
        public List<DriverTrip> GetLaterJourneys(DateTime date, int take = 1)
        {
            DateTime startDate = date;
            DateTime endDate = date.AddHours(24);

            return ServicesInAndIncludingDateRange(startDate, endDate)
            .SelectMany(x =>
            {
                List<DriverTrip> DriveTrips = [];
                foreach (DepartureItem d in DeparturesInDateRange(x, startDate, endDate).OrderBy(d => d.DepartureTime).Take(take))
                    DriveTrips.Add(DriverTrip.Convert(x, d));
                return DriveTrips;
            })
            .OrderBy(d => d.Departure.DepartureTime)
            .ToList();
        }

        public List<DriverTrip> FindTrip(string machineCode, int bushubRouteRef,
         int? journeyDepartureId, string journeyCode)
        {
            // The window runs from today's midnight to 23:59:59, both inclusive.
            DateTime start = DateTime.Now.Date;
            DateTime end = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
            List<ServiceItem> services = ServicesInAndIncludingDateRange(start, end);
            // An empty machineCode skips the ticket-machine filter.
            IEnumerable<ServiceItem> servicesByTmc = !string.IsNullOrEmpty(machineCode) ? services.Where(x => x.TicketMachine?.Code == machineCode) : services;
            // This query is lazy, so each later Any or ToList reruns it from the start.
            IEnumerable<DriverTrip> journeysByLineCode = servicesByTmc.SelectMany(x => DeparturesInAndIncludingDateRange(x, start, end).Where(d => d.Journey.Id == bushubRouteRef).Select(j => DriverTrip.Convert(x, j)));
            IEnumerable<DriverTrip> journeys = [];

            if (journeyDepartureId.HasValue)
            {
                int jpid = journeyDepartureId.Value;
                // Departure ids are strings, so the number is compared by its text form.
                journeys = journeysByLineCode.Where(x => x.Departure.Id == jpid.ToString());
            }
            else if (!string.IsNullOrEmpty(journeyCode))
                journeys = journeysByLineCode.Where(x => x.Departure.JourneyCode == journeyCode);

            // If the departure id or journey code matches nothing, or neither was given, all trips
            // on the route are returned instead.
            if (journeys.Any())
                return journeys.ToList();
            else
                return journeysByLineCode.ToList();
        }

        /// <summary>
        /// Searches only services whose period contains the current time and returns the first one
        /// sharing any ticket-machine string, or null.
        /// </summary>
        public ServiceItem GetService(List<string> tmcs)
        {
            return GetServices().Find(x => tmcs.Intersect(x.TicketMachine.Strings).Any());
        }

        public ServiceItem GetService(TicketMachine tmc)
        {
            return GetServices().Find(x => tmc.Strings.Intersect(x.TicketMachine.Strings).Any());
        }
        public ServiceItem GetService(string tmc)
        {
            return GetServices().Find(x => x.TicketMachine.Strings.Contains(tmc));
        }

        public List<int> LineIds() => Services.Select(x => x.LineId).ToList();

        /// <summary>
        /// Pairs each line id with its base service's update time, one entry per service.
        /// </summary>
        public List<Tuple<int, DateTime>> LineIdUpdates() => Services.Select(x => new Tuple<int, DateTime>(x.LineId, x.BaseService.UpdatedDate)).ToList();

        public List<ServiceItem> GetServices(DateTime? start = null, DateTime? end = null)
        {
            // Missing bounds default to now, which gives the services operating at this moment.
            return ServicesInAndIncludingDateRange(start ?? DateTime.Now, end ?? DateTime.Now);
        }

        public StopItem GetStop(string atcocodeStr)
        {
            // An unknown code gives null rather than an exception.
            if (StopsLookup.TryGetValue(atcocodeStr, out StopItem result))
                return result;
            return null;
        }

        public List<StopItem> GetStops()
        {
            return Stops;
        }

        public bool HasData()
        {
            // False when Services is null or empty.
            return Services is { Count: > 0 };
        }

        public void LogQuestionableInfo()
        {
        }
    }

    [System.Obsolete("Should now be ordered from the api")]
    [MemoryPackable]
    public partial class AlphaNumericComparer : IComparer<ServiceItem>
    {
        private static readonly System.Text.RegularExpressions.Regex NumberRegex = new("\\d+", System.Text.RegularExpressions.RegexOptions.Compiled);
        /// <summary>
        /// Orders by the first run of digits in each line name, so "7" sorts before "12", and a
        /// name with digits comes before one without. When neither has digits, the thrown exception
        /// falls to the catch, as an int.Parse overflow does, and the full names are compared
        /// ordinally.
        /// </summary>
        public int Compare(ServiceItem a, ServiceItem b)
        {
            try
            {
                System.Text.RegularExpressions.Match numberMatchA = NumberRegex.Match(a.LineName);
                System.Text.RegularExpressions.Match numberMatchB = NumberRegex.Match(b.LineName);

                int numA = numberMatchA.Success ? int.Parse(numberMatchA.Value) : -1;
                int numB = numberMatchB.Success ? int.Parse(numberMatchB.Value) : -1;

                if (numA >= 0 && numB >= 0)
                    return numA - numB;

                if (numA < 0 && numB < 0)
                    throw new InvalidOperationException("Neither value is a number.");
                if (numA < 0)
                    return 1;
                return -1;
            }
            catch (Exception)
            {
                return string.Compare(a.LineName, b.LineName, StringComparison.Ordinal);
            }
        }
    }

    /// <summary>
    /// The converter writes these enums as their names in JSON rather than as integers, so renaming
    /// a member changes the serialized form.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum JourneyDaysEnum
    {
        Saturday,
        Wednesday,
        NotTuesday,
        Weekend,
        Monday,
        NotWednesday,
        MondayToSunday,
        MondayToFriday,
        Sunday,
        Friday,
        NotMonday,
        MondayToSaturday,
        Thursday,
        Tuesday,
        NotFriday
    }

    /// <summary>
    /// InboundOutbound is 3, the bitwise OR of both directions.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum Direction { Inbound = 1, Outbound = 2, InboundOutbound = Inbound | Outbound }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum Priority { Lowest = 0, Low = 1, Normal = 2, High = 3, Highest = 4 }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum TimingValue { Seconds, Minutes, Hours }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum GeofenceEnum { Entering, Exiting }
}
