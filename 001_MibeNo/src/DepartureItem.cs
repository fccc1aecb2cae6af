/*
 * Builds a per-day, serializable copy of a departure: the constructor copies a Departure's fields,
 * puts its time of day on today's date and expands the looked-up route into a TripSpecificJourney
 * with stop times for this departure. IsActiveDay compares the departure's Days values with
 * today's weekday. MemoryPack uses the parameterless constructor when deserializing.
 */
using MemoryPack;

namespace MibeNo;

[MemoryPackable]
public partial class DepartureItem : Departure
{
    [MemoryPackConstructor]
    public DepartureItem()
    {
    }

    /// <summary>
    /// These hide the base members with DateTime and TripSpecificJourney types; code holding this
    /// object as a Departure reads the base values, which the constructor leaves unset.
    /// </summary>
    public new DateTime DepartureTime { get; set; }
    public new TripSpecificJourney Journey { get; set; }

    /// <summary>
    /// True when Days shares at least one value with the set listed for today's weekday, read from
    /// the local clock on each access. On a Saturday, Days holding Weekend gives true, while Days
    /// holding only MondayToFriday gives false.
    /// </summary>
    public bool IsActiveDay => DateTime.Today.DayOfWeek switch
    {
        DayOfWeek.Monday => Days.Intersect([
            JourneyDaysEnum.Monday,
            JourneyDaysEnum.MondayToSunday,
            JourneyDaysEnum.MondayToSaturday,
            JourneyDaysEnum.MondayToFriday,
            JourneyDaysEnum.NotTuesday,
            JourneyDaysEnum.NotWednesday,
            JourneyDaysEnum.NotFriday,
        ]).Any(),
        DayOfWeek.Tuesday => Days.Intersect([
            JourneyDaysEnum.Tuesday,
            JourneyDaysEnum.MondayToSunday,
            JourneyDaysEnum.MondayToSaturday,
            JourneyDaysEnum.MondayToFriday,
            JourneyDaysEnum.NotMonday,
            JourneyDaysEnum.NotWednesday,
            JourneyDaysEnum.NotFriday,
        ]).Any(),
        DayOfWeek.Wednesday => Days.Intersect([
            JourneyDaysEnum.Wednesday,
            JourneyDaysEnum.MondayToSunday,
            JourneyDaysEnum.MondayToSaturday,
            JourneyDaysEnum.MondayToFriday,
            JourneyDaysEnum.NotMonday,
            JourneyDaysEnum.NotTuesday,
            JourneyDaysEnum.NotFriday,
        ]).Any(),
        DayOfWeek.Thursday => Days.Intersect([
            JourneyDaysEnum.Thursday,
            JourneyDaysEnum.MondayToSunday,
            JourneyDaysEnum.MondayToSaturday,
            JourneyDaysEnum.MondayToFriday,
            JourneyDaysEnum.NotMonday,
            JourneyDaysEnum.NotTuesday,
            JourneyDaysEnum.NotWednesday,
            JourneyDaysEnum.NotFriday,
        ]).Any(),
        DayOfWeek.Friday => Days.Intersect([
            JourneyDaysEnum.Friday,
            JourneyDaysEnum.MondayToSunday,
            JourneyDaysEnum.MondayToSaturday,
            JourneyDaysEnum.MondayToFriday,
            JourneyDaysEnum.NotMonday,
            JourneyDaysEnum.NotTuesday,
            JourneyDaysEnum.NotWednesday
        ]).Any(),
        DayOfWeek.Saturday => Days.Intersect([
            JourneyDaysEnum.Saturday,
            JourneyDaysEnum.MondayToSunday,
            JourneyDaysEnum.MondayToSaturday,
            JourneyDaysEnum.Weekend,
            JourneyDaysEnum.NotMonday,
            JourneyDaysEnum.NotTuesday,
            JourneyDaysEnum.NotWednesday,
            JourneyDaysEnum.NotFriday
        ]).Any(),
        DayOfWeek.Sunday => Days.Intersect([
            JourneyDaysEnum.Sunday,
            JourneyDaysEnum.MondayToSunday,
            JourneyDaysEnum.Weekend,
            JourneyDaysEnum.NotMonday,
            JourneyDaysEnum.NotTuesday,
            JourneyDaysEnum.NotWednesday,
            JourneyDaysEnum.NotFriday
        ]).Any(),
        _ => false,
    };

    public DepartureItem(Departure departure,
        Dictionary<int, TripJourney> journeyLookup)
    {
        Id = departure.Id;
        BookingCapacity = departure.BookingCapacity;
        var today = DateTime.Today;
        // Only hour, minute and second carry over onto today's date, so 14:05:30 becomes today at
        // 14:05:30 and any fraction of a second is dropped.
        today = today.AddHours(departure.DepartureTime.Hour);
        today = today.AddMinutes(departure.DepartureTime.Minute);
        DepartureTime = today.AddSeconds(departure.DepartureTime.Second);
        // departure.Journey must be a key of journeyLookup: a missing key passes null, and the
        // TripSpecificJourney constructor reads that journey's members.
        Journey = new TripSpecificJourney(journeyLookup.GetValueOrDefault(departure.Journey), DepartureTime);
        Days = departure.Days;
        JourneyCode = departure.JourneyCode;
    }
}
