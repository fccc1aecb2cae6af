/*
 * Holds a booking identifier, an integer rating value and a free-text comment.
 */
namespace PelriTia.Models
{
    public class RateBookingInputModel
    {
        public int BookingId { get; set; }
        public int RatingValue { get; set; }
        public string Comment { get; set; }
    }
}
