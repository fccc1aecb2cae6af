/*
 * A display model for one activation window of a ticket. Convert copies the window's times from a
 * trip model and keeps a reference to its owning ticket.
 */
namespace PelriTia.Models
{
	public class PaymentOrderDetailTripViewModel
	{
		public int? TripId { get; set; }
		public System.DateTime StartDate { get; set; }
		public System.DateTime ExpiryDate { get; set; }
		public System.DateTime ActivatedOn { get; set; }
		public System.TimeSpan ActivationDuration => ExpiryDate - StartDate;
		/// <summary>
		/// Example: a window lasting exactly 7 days still shows its duration, while one a minute
		/// longer does not.
		/// </summary>
		public bool ShouldShowDuration => ActivationDuration <= System.TimeSpan.FromDays(7);
		/// <summary>
		/// Both bounds are strict, so this is false at exactly StartDate or ExpiryDate.
		/// </summary>
		public bool IsActive => System.DateTime.Now > StartDate && System.DateTime.Now < ExpiryDate;
		public int TicketId { get; set; }
		public MyTicketItemModel Ticket { get; set; }
		internal static PaymentOrderDetailTripViewModel Convert(TicketTripV2Model x, MyTicketItemModel t)
		{
			return new PaymentOrderDetailTripViewModel
			{
				TripId = x.Id,
				StartDate = x.StartDate,
				ExpiryDate = x.ExpiryDate,
				ActivatedOn = x.ActivatedOn,
				TicketId = t.Id,
				Ticket = t
			};
		}
	}
}
