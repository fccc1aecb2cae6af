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
}
