/*
 * Holds the result of starting a payment: the payment URLs, token, validity and message, the
 * bookings it covers and an optional expiry.
 */
using System;
using System.Collections.Generic;

namespace PelriTia.Models
{
	public class PaymentIntentResponse
	{
		public PaymentOptionEntity PaymentOptions { get; set; }
		public List<BookingResponseModel> Bookings { get; set; }
		public DateTime? ExpiryDate { get; set; }
	}
	public class PaymentOptionEntity
	{
		public string PaymentUrl { get; set; }
		public string SuccessUrl { get; set; }
		public string CancelUrl { get; set; }
		public string Token { get; set; }
		public bool IsValid { get; set; }
		public string Message { get; set; }
	}
}
