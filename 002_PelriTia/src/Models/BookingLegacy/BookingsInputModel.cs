/*
 * Wraps a batch of bookings; the params constructor gathers any number into the list.
 */
namespace PelriTia.Models.BookingLegacy;

public class BookingsInputModel
{
    public BookingsInputModel()
    { }

    public BookingsInputModel(params BookingInputModel[] tempBooking)
    {
        Objects = tempBooking.ToList();
    }

    public List<BookingInputModel> Objects { get; set; }
}
