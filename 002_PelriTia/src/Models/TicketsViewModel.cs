/*
 * Models a ticket catalogue: bus tickets, mobile tickets and smartcards, each a
 * TicketTypeViewModel with display text, colours, terms, fares, ordering, purchase and
 * availability limits, and an optional date window.
 */
using System;
using System.Collections.Generic;

namespace PelriTia.Models
{
    public class TicketsViewModel
    {
        /// <summary>
        /// Only MobileTickets is created here; BusTickets and Smartcards stay null until assigned,
        /// so callers must check them before enumerating.
        /// </summary>
        public TicketsViewModel()
        {
            this.MobileTickets = new List<TicketTypeViewModel>();
        }

        public List<TicketTypeViewModel> BusTickets { get; set; }
        public List<TicketTypeViewModel> MobileTickets { get; set; }
        public List<TicketTypeViewModel> Smartcards { get; set; }

        public bool HasImage { get; set; }
    }

    public class TicketTypeViewModel
    {
        public TicketTypeViewModel()
        {
            // Fares starts empty rather than null, so a type with no fares can be looped over
            // directly.
            this.Fares = new List<TicketFaresViewModel>();
        }

        /// <summary>
        /// Ps Ticket Id
        /// </summary>
        public int Id { get; set; }

        public string Name { get; set; }

        public string Image { get; set; }
        public string Icon { get; set; }
        public string Type { get; set; }
        public string Category { get; set; }
        public string Colour { get; set; }
        public string Colour2 { get; set; }

        public string Content { get; set; }
        public string Terms { get; set; }

        public List<TicketFaresViewModel> Fares { get; set; }

        public int Order { get; set; }

        public bool CanPurchase { get; set; }

        public string MobileTicketImage { get; set; }

        public int ValidLength { get; set; }

        public string ExternalTicketCode { get; set; }

        public int CompanyId { get; set; }

        public int BusPointsMax { get; set; }

        public bool Active { get; set; }
        /// <summary>
        /// MaximumAvailable is nullable here and on each fare, so a null value is distinct from 0;
        /// StartDate and EndDate likewise stay null when unset instead of taking a default date.
        /// </summary>
        public int? MaximumAvailable { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }

    public class TicketFaresViewModel
    {
        public int Id { get; set; }
        public string? Type { get; set; }
        public decimal Price { get; set; }
        public int? MaximumAvailable { get; set; }
    }
}
