/*
 * Response shapes for booking: a stop with its time and locality text, the flags of a booking
 * configuration, and lists of outbound and return departures.
 */
using PelriTia.Helpers;
using PelriTia.Utils;
using System.Text.Json.Serialization;

namespace PelriTia.Models
{
    public class BookingLocation
    {
        public string? Atcocode { get; set; }
        public string Name { get; set; }
        public string? Locality { get; set; }
        public string? Indicator { get; set; }

        /// <summary>
        /// Serialized through LocalDateTimeConverter instead of the default System.Text.Json date
        /// handling.
        /// </summary>
        [JsonConverter(typeof(LocalDateTimeConverter))]
        public DateTime Time { get; set; }
        /// <summary>
        /// Computed by StringHelper from Locality and Indicator on every read and never stored.
        /// </summary>
        public string LocalityIndicatorOrBearing => StringHelper.LocalityIndicatorOrBearing(Locality, Indicator);
    }

    public class BookingConfigResponseModel
    {
        public bool OncePerDayForServiceAndDirection { get; set; }
        public bool AllowMultiplePassengers { get; set; }
        public bool EnforceTicket { get; set; }
        public bool TicketsDuringFlow { get; set; }
    }

    public class BookingTimesResp
    {
        public List<BusStopDepartureBookingItemModel>? Out { get; set; }
        public List<BusStopDepartureBookingItemModel>? Return { get; set; }
    }
}
