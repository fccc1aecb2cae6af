using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;

namespace PelriTia.Models.BookingLegacy
{
    [ObservableObject]
    public partial class TicketViewModel : TicketItemModel
    {
        /// <summary>
        /// Null until assigned, since no default collection is created here.
        /// </summary>
        public IEnumerable<FareViewModel> Fares { get; set; }
    }

    [ObservableObject]
    public partial class FareViewModel : TicketFareItemModel
    {
        /// <summary>
        /// How many of this fare the booking being edited is buying.
        /// </summary>
        [ObservableProperty]
        int countInCart;
    }

    /// <summary>
    /// A ticket the passenger already owns; IsInCart says whether it is used for this booking.
    /// </summary>
    [ObservableObject]
    public partial class MyTicketViewModel : TicketItem
    {
        [ObservableProperty]
        bool isInCart;
    }
}
