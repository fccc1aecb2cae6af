/*
 * Expands a shared route into one trip's timetable: each stop is copied and timed by adding wait
 * and travel durations to the trip's start, then the first and last stops not of type "GHO" are
 * flagged.
 */
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using MemoryPack;

namespace MibeNo;

[MemoryPackable]
public partial class TripSpecificJourney : TripJourney
{
    [MemoryPackConstructor]
    public TripSpecificJourney()
    {
    }

    public List<string[]> RouteProgress { get; set; }
    
    public bool HasLiveTime { get; set; }

    public TripSpecificJourney(TripJourney j, DateTime departureTime)
    {
        Items = [];
        Id = j.Id;
        Direction = j.Direction;
        Route = j.Route;
        // Seconds since departureTime; units other than Hours or Minutes count as seconds. From
        // 08:00, a 2-minute wait and 5-minute timing give arrival 08:00, departure 08:02 and next
        // arrival 08:07.
        var totalWaitTime = 0;
        foreach(var item in j.Items)
        {
            var timingUnit = item.TimingInfo.TimingUnit;
            var timingQuantity = item.TimingInfo.Timing;
            var waitTimeUnit = item.TimingInfo.WaitTimeUnit;
            var waitQuantity = item.TimingInfo.WaitTime;
            // The times are set on this trip's copy: the route's own items are shared by every trip.
            var copy = new JourneyItem(item);
            copy.ArrivalTime = departureTime.AddSeconds(totalWaitTime);
            if (waitTimeUnit == TimingValue.Hours)
                totalWaitTime += (waitQuantity * 60 * 60);
            else if (waitTimeUnit == TimingValue.Minutes)
                totalWaitTime += (waitQuantity * 60);
            else
                totalWaitTime += waitQuantity;
            copy.DepartureTime = departureTime.AddSeconds(totalWaitTime);
            
            if (timingUnit == TimingValue.Hours)
                totalWaitTime += (timingQuantity * 60 * 60);
            else if (timingUnit == TimingValue.Minutes)
                totalWaitTime += (timingQuantity * 60);
            else
                totalWaitTime += timingQuantity;
            Items.Add(copy);
        }

        // First and Last throw when no item qualifies; a single qualifying item becomes both start
        // and end.
        var filtered = Items.Where(x => x.Stop.StopType != "GHO");
        filtered.First().IsStart = true;
        filtered.Last().IsEnd = true;
    }
}
