/*
 * Holds a capacity figure alongside a count of bookings.
 */
namespace PelriTia.Models
{
    public class BookingItemModel
    {
        public int Capacity { get; set; }
        public int Bookings { get; set; }
    }
}
