/*
 * Holds one leg of a legacy booking request built from a chosen departure. It also holds the
 * tickets the passenger already owns and the fares being bought to cover the travelling party. The
 * constructor copies the stops, stop codes, line, direction and passenger count from the departure
 * and the form. Tickets and Fares project the two collections to id lists.
 * PassengersCoveredBytickets sums coverage from both collections, and the two comparison methods
 * test that sum against Passengers. SetPassengerCounts stores all three results in an observable
 * snapshot for binding.
 */
using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace PelriTia.Models.BookingLegacy
{
    public partial class BookingInputModel : ObservableObject
    {
        public BookingInputModel(PelriTia.Views.Bookings.LegacyBookingFormViewModel form, BusStopDepartureBookingItemModel departure)
        {
            Pickup = departure.Pickup;
            DropOff = departure.DropOff;
            Service = departure.Service;
            // Falls back to the current local time when the pickup has no departure time.
            Date = departure.Pickup.Timings.DepartureTime ?? DateTime.Now;
            PickupAtcocode = Pickup.AtcoCode;
            DropoffAtcocode = DropOff.AtcoCode;
            Direction = form.Direction.ToString();
            LineId = Service.LineId;
            Passengers = form.Passengers;
        }

        public ObservableCollection<MyTicketViewModel> MyTickets { get; set; } = new ();
        public ObservableCollection<TicketFareGroup> PurchasingTickets { get; set; } = new ();

        public BusStopModelWithDepartureTimes Pickup { get; }
        public BusStopModelWithDepartureTimes DropOff { get; }
        public BusStopDepartureServiceModel Service { get; }
        public DateTime Date { get; set; }
        public string PickupAtcocode { get; set; }
        public string DropoffAtcocode { get; set; }
        public bool? Request { get; set; }
        public string Direction { get; set; }
        public int LineId { get; set; }
        public int Passengers { get; set; }

        /// <summary>
        /// Null when MyTickets has been set to null; otherwise one id per owned ticket, in
        /// collection order.
        /// </summary>
        public List<int> Tickets => MyTickets == null ? null : MyTickets.Select(t => t.Details.Id).ToList();
        public List<int> Fares => PurchasingTickets == null ? null : PurchasingTickets.Select(t => t.Fare.Id).ToList();

        public int PassengersCoveredBytickets()
        {
            // Each owned ticket contributes its full MaximumPassengers; both collections must be
            // non-null here or Sum throws.
            int myTicketCount = MyTickets.Sum(x => x.Details.MaximumPassengers);
            // A fare with no MaximumPassengers counts as one passenger; e.g. two owned tickets
            // covering 2 each plus one fare with a null cap gives 2 + 2 + 1 = 5.
            int purchasingTicketCount = PurchasingTickets.Sum(x => x.Fare.MaximumPassengers ?? 1);
            return myTicketCount + purchasingTicketCount;
        }

        public bool AllPassengersHaveTicket()
        {
            // True when coverage meets or exceeds the party, so 5 covered for 4 passengers passes
            // here but fails the exact check below.
            return PassengersCoveredBytickets() >= Passengers;
        }

        public bool AllPassengersHaveExactTicket()
        {
            return PassengersCoveredBytickets() == Passengers;
        }

        [ObservableProperty]
        private PassengerCounts passengerCounts;

        public void SetPassengerCounts()
        {
            // Each call builds a new object, so the snapshot reflects the collections only as they
            // stand at that moment; assigning the generated property raises change notification.
            PassengerCounts = new PassengerCounts
            {
                PassengersCoveredBytickets = PassengersCoveredBytickets(),
                AllPassengersHaveTicket = AllPassengersHaveTicket(),
                AllPassengersHaveExactTicket = AllPassengersHaveExactTicket()
            };

        }
    }

    public class TicketFareGroup
    {
        public TicketFareGroup(TicketViewModel ticket, FareViewModel fare)
        {
            // Blanks Terms and Content on the passed-in instance itself, so every holder of that
            // same object sees empty text afterwards.
            ticket.Terms = "";
            ticket.Content = "";
            Ticket = ticket;
            Fare = fare;
        }
        public TicketViewModel Ticket { get; set; }
        public FareViewModel Fare { get; set; }
    }
    public partial class PassengerCounts : ObservableObject
    {
        [ObservableProperty]
        private int passengersCoveredBytickets;
        [ObservableProperty]
        private bool allPassengersHaveTicket;
        [ObservableProperty]
        private bool allPassengersHaveExactTicket;
    }
}
