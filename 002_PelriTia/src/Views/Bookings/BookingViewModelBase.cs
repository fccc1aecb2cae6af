/*
 * Wraps a booking response with display helpers: a countdown, a flag for pickups due within the
 * next hour, and the stops of the booking's journey pattern. Convert copies the listed response
 * fields into a new instance and sets its countdown to expire at the pickup time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelriTia.Models;
using PelriTia.Services;

namespace PelriTia.Views.Bookings
{
    public class BookingViewModelBase : BookingResponseModel
    {
        public BookingViewModelBase()
        {
            // Created here so that Countdown already exists when Convert calls SetExpiry on it.
            Countdown = new CountdownViewModel("");
        }

        public CountdownViewModel Countdown { get; set; }
        public bool ShowCountdown
        {
            get
            {
                if (Pickup.Time > DateTime.Now)
                {
                    var diff = Pickup.Time - DateTime.Now;

                    // TotalMinutes is truncated to an int. A pickup 60 minutes 59 seconds away
                    // gives 60 and shows the countdown, while 61 minutes hides it.
                    return (int)diff!.TotalMinutes <= 60;
                }
                else
                {
                    return false;
                }
            }
        }
        public List<SequenceItem> Stops
        {
            get
            {
                var journeyPatternId = JourneyInfo.JourneyPatternId;

                // Each pattern's objects are filtered by the journey pattern id and flattened, so
                // matches from several patterns all appear in order.
                return Service.Patterns.SelectMany<JourneySequenceModel, SequenceItem>(x => x.Objects.Where(o => o.Id == journeyPatternId)).ToList();
            }
        }

        internal static BookingViewModelBase Convert(BookingResponseModel x)
        {
            var output = new BookingViewModelBase
            {
                Id = x.Id,
                Pickup = x.Pickup,
                Dropoff = x.Dropoff,
                DateOfDravel = x.DateOfDravel,
                Service = x.Service,
                Status = x.Status,
                Vehicle = x.Vehicle,
                Direction = x.Direction,
                JourneyInfo = x.JourneyInfo,
                Passengers = x.Passengers,
                ValidUntil = x.ValidUntil,
                BookingType = x.BookingType,
                FareDetails = x.FareDetails,
                PassengerDetails = x.PassengerDetails,
                CurrentLegFields = x.CurrentLegFields,
                AllLegFields = x.AllLegFields,
                Tickets = x.Tickets,
                LinkedBookingId = x.LinkedBookingId
            };

            // The expiry is set to the pickup time, and the expiry callback does nothing.
            output.Countdown.SetExpiry(x.Pickup.Time, () =>
            {
                return Task.CompletedTask;
            });

            return output;
        }
    }
}
