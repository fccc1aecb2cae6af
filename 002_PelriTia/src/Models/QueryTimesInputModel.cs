/*
 * Asks for times on a date, optionally narrowed by pickup and dropoff zones.
 */
namespace PelriTia.Models
{
    internal class QueryTimesInputModel
    {
        public DateTime Date { get; set; }

        public string? PickupZone {  get; set; }
        public string? DropoffZone { get; set; }
    }
}
