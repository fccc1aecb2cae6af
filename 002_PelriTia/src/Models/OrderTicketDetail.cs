/*
 * Describes a ticket product within an order: display text, terms, image, colours and valid
 * routes. It also carries a basic fare whose Type drives the direct-debit check in
 * MyTicketItemViewModel.
 */
using System.Collections.Generic;

namespace PelriTia.Models
{
	public class OrderTicketDetail
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string Content { get; set; }
		public string Terms { get; set; }
		public string Image { get; set; }
		public string Category { get; set; }
		public string Colour { get; set; }
		public string ColourSecondary { get; set; }
		public List<string> ValidRoutes { get; set; }
		public TicketFareItemBasicModel Fare { get; set; }
	}
	public class TicketFareItemBasicModel
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public TicketFareType Type { get; set; }
		public PriceModel Price { get; set; }
	}
}
