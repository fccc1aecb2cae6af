/*
 * Describes vehicles returned by the server: identity, timing status, cleaning time, depots,
 * features, accessibility, size and occupancy. LastCleanedHumanised turns the cleaning time into a
 * short relative label. Occupancy hides readings whose status is NotAvailable. The BH and
 * external-provider classes mirror the main shapes; the external one swaps Id for a nullable value
 * and adds provider references.
 */
using System;
using System.Collections.Generic;
using PelriTia.Services;

namespace PelriTia.Models;

public class VehicleResponseModel
{
    public List<Vehicle> Objects { get; set; }
}


public class Vehicle
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Ref { get; set; }
    public BusTimingsModel TimingStatus { get; set; }
    public DateTime? LastCleaned { get; set; }

    public string LastCleanedHumanised
    {
        get
        {
            if (LastCleaned != null)
            {
                var cleaned = LastCleaned.GetValueOrDefault();
                // Local time on both sides; a cleaning time in the future gives a negative span
                // and the "now!" label.
                TimeSpan timeAgo = DateTime.Now - cleaned;
                if (timeAgo.TotalMinutes < 0) return "now!";
                if (timeAgo.TotalMinutes > 1 && timeAgo.TotalMinutes < 2) return "1 min ago";
                // Rounds up, so 3.2 minutes reads "4 mins ago". The bounds are exclusive, so 0 to
                // 1 minute and exactly 2 or 59 minutes match nothing here and fall through to the
                // date.
                if (timeAgo.TotalMinutes > 2 && timeAgo.TotalMinutes < 59) return $"{Math.Ceiling(timeAgo.TotalMinutes)} mins ago";
                if (timeAgo.TotalMinutes > 59 && timeAgo.TotalMinutes < 1440)
                {
                    // Floors the minutes before dividing, so hours keeps a fraction: 150.7 minutes
                    // gives 150 / 60 = 2.5, printed as "2 hours ago" after the int cast. The
                    // suffix is dropped only when that fraction is exactly 1.
                    var hours = Math.Floor(timeAgo.TotalMinutes) / 60;
                    var s = hours == 1 ? "" : "s";
                    return $"{(int)hours} hour{s} ago";
                }

                // A day or more, and any unmatched span, shows the date as day/month/two-digit
                // year.
                return cleaned.ToString("dd/MM/yy");
            }
            return null;
        }
    }
    
    public List<Depot> Depots { get; set; }
    public VehicleFeatureItemModel Features { get; set; }
    public AccessibilityItemModel Accessibility { get; set; }
    public VehicleSize Size { get; set; }

    public OccupancyItemModel Occupancy
    {
        // Readings with status NotAvailable read back as null, while the backing field still holds
        // them.
        get => _Occupancy?.Status == VehicleOccupancy.NotAvailable ? null : _Occupancy;
        set => _Occupancy = value;
    }

    private OccupancyItemModel _Occupancy;

}
public class VehicleFeatureItemModel
{
    public bool? HasWifi { get; set; }
    public bool? HasUSBChargingPort { get; set; }
    public bool? HasAudioAnnouncements { get; set; }
}
public class OccupancyItemModel
{
    public int? SeatedCapacity { get; set; }
    public int? SeatedOccupancy { get; set; }
    public int? WheelchairCapacity { get; set; }
    public int? WheelchairOccupancy { get; set; }
    public VehicleOccupancy Status { get; set; }
}
public class AccessibilityItemModel
{
    public bool? WheelchairRamp { get; set; }
    public int? WheelchairCapacity { get; set; }
}

public class Depot
{
    public int Id { get; set; }
    public string Name { get; set; }
}
public class BusTimingsModel
{
    public int Minutes { get; set; }
    public BusTimingStatus Status { get; set; }
}

public class VehicleItemFromExternalProviderModel : Vehicle
{
    /// <summary>
    /// Hides the base Id with a nullable one; code holding this object as a Vehicle reads the base
    /// Id instead.
    /// </summary>
    public new int? Id { get; set; }
    public string VehicleUniqueId { get; set; }
    public string VehicleFeatureRef { get; set; }
    public string VehicleMonitoringRef { get; set; }

}

public class OccupancyDetailsModel
{
    public bool NotAvailable { get; set; }
    public bool Low { get; set; }
    public bool Medium { get; set; }
    public bool High { get; set; }
}
public class TimingStatusDetailsModel
{
    public bool NotAvailable { get; set; }

    public bool OnTime { get; set; }
    public bool Late { get; set; }
    public bool Early { get; set; }
}
public class OccupancyItemModelBH
{
    public int? SeatedCapacity { get; set; }
    public int? SeatedOccupancy { get; set; }
    public int? WheelchairCapacity { get; set; }
    public int? WheelchairOccupancy { get; set; }
    public VehicleOccupancy Status { get; set; }
}
public class BusTimingsModelBH
{
    public int Minutes { get; set; }
    public BusTimingStatus Status { get; set; }
}
