using CommunityToolkit.Mvvm.ComponentModel;
using MemoryPack;

namespace MibeNo;

[MemoryPackable]
public partial class JourneyItem : ObservableObject
{
    [MemoryPackConstructor]
    public JourneyItem()
    {
    }

    /// <summary>
    /// Copies the timetable fields; the live state (Active, BeenThere, There) starts unset.
    /// </summary>
    public JourneyItem(JourneyItem x)
    {
        Stop = x.Stop;
        TimingInfo = x.TimingInfo;
        ArrivalTime = x.ArrivalTime;
        DepartureTime = x.DepartureTime;
        IsStart = x.IsStart;
        IsEnd = x.IsEnd;
    }

    public StopItem Stop { get; set; }
    public JourneyItemTimingInfo TimingInfo { get; set; }
    public DateTime ArrivalTime { get; set; }
    public DateTime DepartureTime { get; set; }
    public bool IsStart { get; set; }
    public bool IsEnd { get; set; }

    [ObservableProperty]
    bool active;

    /// <summary>
    /// Null while no live trip is followed.
    /// </summary>
    [ObservableProperty]
    bool? beenThere;

    [ObservableProperty]
    bool? there;

    /// <summary>
    /// The stop list shows where the bus is, not its live time, so hasLiveTime and minutes are not
    /// kept.
    /// </summary>
    public void UpdateLiveState(bool hasGone, bool isCurrent, bool hasLiveTime, int minutes)
    {
        BeenThere = hasGone;
        There = isCurrent;
    }

    public void ResetThereStatus()
    {
        BeenThere = null;
        There = null;
    }
}
