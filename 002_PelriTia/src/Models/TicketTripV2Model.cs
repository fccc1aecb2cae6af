/*
 * Holds one activation window of a ticket, which is converted into PaymentOrderDetailTripViewModel
 * for display.
 */
using System;

namespace PelriTia.Models
{
	public class TicketTripV2Model
	{
		public DateTime StartDate { get; set; }
		public DateTime ExpiryDate { get; set; }
		public DateTime ActivatedOn { get; set; }
		public int? Id { get; set; }
	}
}
