/*
 * Models a fare purchase. A FareObject carries ids, zones, seats, payment references and a list of
 * priced fare lines, each tied to a rule and a passenger. Priced lines share CartFieldsObjectBase,
 * whose total is computed, and cart lines add a type, name and value. Passenger details and a
 * journey pattern id are held separately.
 */
using PelriTia.Helpers;
using System.Text.Json.Serialization;
using PelriTia.Utils;

namespace PelriTia.Models
{
    public class FareObject
    {
        public string PurchasedById { get; set; }
        public string FareSubType { get; set; }
        public string ChartId { get; set; }
        public List<FareFieldsObject>? Fares { get; set; }
        public string PickupZoneId { get; set; }
        public string DropOffZoneId { get; set; }
        public int? Seats { get; set; }
        public string UniqueCode { get; set; }
        public string Provider { get; set; }
        public string TransactionRef { get; set; }
        /// <summary>
        /// Held as a string here, not as the TripConfiguration class used by the booking settings.
        /// </summary>
        public string TripConfiguration { get; set; }
    }

    public class FareFieldsObject : CartFieldsObjectBase
    {
        public RuleFieldsObject Rule { get; set; }
        public PassengerFieldsObject Passenger { get; set; }
    }

    public class RuleFieldsObject
    {
        public string Id { get; set; }
    }

    public class PassengerFieldsObject
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class CartFieldsObjectBase
    {
        public string Id { get; set; }

        public int Quantity { get; set; }

        public decimal Cost { get; set; }

        /// <summary>
        /// Derived on each read rather than stored. For example, Cost 2.50 with Quantity 3 gives
        /// 7.50, and a zero quantity gives zero.
        /// </summary>
        public decimal Total { get { return this.Cost * this.Quantity; } }

        public string Currency { get; set; }
    }

    public class CartFieldsObject : CartFieldsObjectBase
    {
        public string Type { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }

    public class CartPassengerObject
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string PassengerTypeId { get; set; }

        public string PassengerTypeName { get; set; }
        public bool IdRequired { get; set; }
        public string Id { get; set; }
        public int? Seats { get; set; }
    }

    public class JourneyInfo
    {
        public int JourneyPatternId { get; set; }
    }
}
