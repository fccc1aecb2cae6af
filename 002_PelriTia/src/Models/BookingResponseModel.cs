/*
 * Shapes the booking data the server returns: booking lists, fare zones, passenger types, and
 * single bookings with their fares, passengers, fields and tickets. Most types only hold
 * properties. BookingResponseModel adds two computed views that are rebuilt on every read. One
 * joins the all-leg and current-leg fields. The other groups passengers under the passenger-type
 * names found in the booking's own fare details.
 */
using MibeNo;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using PelriTia.Utils;

namespace PelriTia.Models
{
    public class BookingsResponseModel
    {
        public List<BookingResponseModel> Objects { get; set; }
    }

    public class FareZoneResponseModel
    {
        public List<FareZone> Objects { get; set; }
    }

    public class FareZone
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsPriority { get; set; }
        public int Order { get; set; }
        public List<FareZone> AssociatedZones { get; set; }

    }
    public class PassengerOptionsResponseModel
    {
        public List<PassengerTypeReponseEntity> Objects { get; set; }
    }
    public class PassengerTypeReponseEntity : IPassengerTypeReponseEntity
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool RequiresId { get; set; }
        public int Seats { get; set; }
        public int Passengers { get; set; }
        public int Order { get; set; }
        public PassengerTypeIdEntity ExtraId { get; set; }
    }

    public class PassengerTypeIdEntity
    {
        public bool Required { get; set; }
        public string Placeholder { get; set; }
    }

    public class BookingResponseModel
    {
        public int? Id { get; set; }
        public BookingLocation Pickup { get; set; }
        public BookingLocation Dropoff { get; set; }
        /// <summary>
        /// The travel date is read and written through LocalDateTimeConverter instead of the
        /// serializer's default DateTime handling.
        /// </summary>
        [JsonConverter(typeof(LocalDateTimeConverter))]
        public DateTime DateOfDravel { get; set; }
        public BookingServiceItem Service { get; set; }
        public BookingStatus Status { get; set; }
        public Vehicle Vehicle { get; set; }
        public string Direction { get; set; }
        public JourneyInfo JourneyInfo { get; set; }
        public int Passengers { get; set; }

        public DateTime? ValidUntil { get; set; }
        public BookingType BookingType { get; set; }
        public FareObject? FareDetails { get; set; }
        public List<CartPassengerObject> PassengerDetails { get; set; }
        public List<CartFieldsObject> CurrentLegFields { get; set; }
        public List<CartFieldsObject> AllLegFields { get; set; }
        /// <summary>
        /// Null whenever AllLegFields is null, even if CurrentLegFields has entries. Otherwise the
        /// all-leg fields come first, then the current-leg fields, and a null CurrentLegFields
        /// counts as empty. Each read builds a new list, so changing the result changes neither
        /// source list.
        /// </summary>
        public List<CartFieldsObject>? AllFields => AllLegFields?.Concat(CurrentLegFields ?? Enumerable.Empty<CartFieldsObject>())?.ToList();

        public List<BookingTicketStandardResponseModel> Tickets { get; set; }
        public int? LinkedBookingId { get; set; }

        public string Message { get; set; }
        /// <summary>
        /// Passenger names come from matching each PassengerTypeId against the Id of every fare's
        /// Passenger. Groups keep the order in which their first passenger appears in
        /// PassengerDetails.
        /// </summary>
        public List<PassengerGroup>? PassengerGroups
        {
            get
            {
                // Without fare details no names can be resolved, so the whole grouping is null
                // rather than empty.
                if (FareDetails == null) return null;

                var passengerTypeLookup = FareDetails.Fares?
                    .Select(x => x.Passenger)
                    .ToList();

                // Passengers whose type has no match share a null key, which becomes an empty Key;
                // when Fares is null, every passenger falls into that group. Example: two
                // passengers matching a type named "Adult" and one unmatched passenger give "Adult
                // x 2" and " x 1".
                return PassengerDetails?
                    .GroupBy(x =>
                    {
                        // Find returns the first matching fare, so when two fares carry the same
                        // passenger Id, the earlier fare's name is used.
                        var match = passengerTypeLookup?.Find(f => f.Id == x.PassengerTypeId);
                        return match?.Name;
                    })
                    .Select(g => new PassengerGroup
                    {
                        Key = g.Key ?? string.Empty,
                        Passengers = g.ToList()
                    })
                    .ToList();
            }
        }
    }
    public class PassengerGroup
    {
        public string Key { get; set; }
        public List<CartPassengerObject> Passengers { get; set; }

        /// <summary>
        /// A null Passengers list counts as zero, so DisplayText still renders as "Key x 0".
        /// </summary>
        public int Count => Passengers?.Count ?? 0;
        public string DisplayText => $"{Key} x {Count}";
    }
    /// <summary>
    /// The timetable service of a booking, as the server sends it with the journey patterns of the
    /// booked trip.
    /// </summary>
    public class BookingServiceItem : ServiceItem
    {
        public List<JourneySequenceModel> Patterns { get; set; }
    }
    public class BookingTicketStandardResponseModel
    {
        public int Id { get; set; }
        public int? ActivatedTicketId { get; set; }
    }
}
