/*
 * Holds one page of a user's tickets, with pagination metadata and an optional image flag.
 */
using System.Collections.Generic;

namespace PelriTia.Models
{
	public class MyTicketsResponseModel
	{
		public PaginationMeta Meta { get; set; }
		public List<MyTicketItemModel> Objects { get; set; }
		public bool? UserHasImage { get; set; }
	}
}
