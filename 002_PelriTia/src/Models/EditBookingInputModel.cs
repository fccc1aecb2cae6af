/*
 * Holds an integer booking identifier and a string departure identifier.
 */
namespace PelriTia.Models
{
    public class EditBookingInputModel
    {
        public int Booking {  get; set; }
        public string DepartureId {  get; set; }
    }
}
