/*
 * Models a batch of live vehicle positions: a count, a generation time and a list of updates. Each
 * update combines the current journey with its current and destination stops, a position, vehicle
 * data, the operator and the record's validity times. LatitudeLongitude keeps coordinates as
 * strings and derives cut-down keys from them through Approx.
 */
using System;
using System.Collections.Generic;

namespace PelriTia.Models
{
    public class LiveBusLocationUpdatesModel
    {
        /// <summary>
        /// Count is a separately stored value; nothing here ties it to the length of Items.
        /// </summary>
        public int Count { get; set; }
        public DateTime? DateGenerated { get; set; }
        public List<LiveBusLocationUpdateModel> Items { get; set; }

    }

    public class LiveBusLocationUpdateModel
    {
        public LiveBusLocationJourneyModel CurrentJourney { get; set; }
        public LiveBusLocationPositionModel Positioning { get; set; }
        public VehicleItemFromExternalProviderModel Vehicle {get;set;}
        public string OperatorRef { get; set; }
        public DateTime? RecordedAtTime { get; set; }
        public DateTime? ValidUntilTime { get; set; }
        /// <summary>
        /// Unlike the nullable times above, DbCreated and DataSetId are value types, so missing
        /// data reads as DateTime.MinValue and 0.
        /// </summary>
        public DateTime DbCreated { get; set; }
        public int DataSetId { get; set; }
        public string Provider { get; set; }
        public bool? InPanic { get; set; }
        public bool? Monitored { get; set; }
    }

    public class LiveBusLocationPositionModel
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Bearing { get; set; }
    }

    public class LiveBusLocationJourneyModel
    {
        public DateTime? DepartureTime { get; set; }
        public string PublishedLineName { get; set; }
        public string DirectionRef { get; set; }
        public string BlockRef { get; set; }
        public string DataFrameRef { get; set; }
        public string DatedVehicleJourneyRef { get; set; }
        public string TicketMachineServiceCode { get; set; }
        public string JourneyCode { get; set; }
        public LiveBusLocationStopModel CurrentStop { get; set; }
        public LiveBusLocationStopModel Destination { get; set; }
        public bool VehicleAtStop { get; set; }
        public double? ProgressBetweenStopsPercentage { get; set; }
    }

    public class LiveBusLocationStopModel
    {
        public string Atcocode { get; set; }
        public string Name { get; set; }
        public string Locality { get; set; }
        public string VisitNumber { get; set; }
    }

    public class LiveBusLocationVehicleModel
    {
        public string VehicleRef { get; set; }
    }

    public class ServiceAndOperatorCode
    {
        /// <summary>
        /// The only constructor takes both codes, so every instance is created with them; its
        /// parameter names differ from the property names they fill.
        /// </summary>
        public ServiceAndOperatorCode(string operatorCode, string ticketMachineServiceCode)
        {
            OperatorRef = operatorCode;
            TicketMachineCode = ticketMachineServiceCode;
        }
        public string OperatorRef { get; set; }
        public string TicketMachineCode { get; set; }
    }

    public class LatitudeLongitude
    {
        public LatitudeLongitude(string latitude, string longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
        public LatitudeLongitude() { }

        public string Latitude { get; set; }
        public string Longitude { get; set; }

        public override string ToString()
        {
            return Latitude + "," + Longitude;
        }

        /// <summary>
        /// Truncates, not rounds, each part to at most length characters, and null or shorter
        /// strings pass through unchanged. With the default 5, 53.79647 and -1.54785 give
        /// 53.79,-1.54, while a longitude of -10.12345 keeps only -10.1, so precision depends on
        /// the characters before the point.
        /// </summary>
        internal string Approx(int length = 5)
        {
            var latitude = !string.IsNullOrEmpty(Latitude) && Latitude.Length > length ? Latitude.Substring(0, length) : Latitude;
            var longitude = !string.IsNullOrEmpty(Longitude) && Longitude.Length > length ? Longitude.Substring(0, length) : Longitude;
            return latitude + "," + longitude;
        }
    }
}
