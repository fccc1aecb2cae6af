using System.Collections.Generic;

namespace PelriTia.Models.BookingLegacy;

/// <summary>
/// The tickets a legacy booking can use: those the user holds and those on sale.
/// </summary>
public class BookingTicketResponseModel
{
    public List<MyTicketViewModel> MyTickets { get; set; }
    public List<TicketViewModel> Tickets { get; set; }
}
