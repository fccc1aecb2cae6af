/*
 * DetailModel has no members; PaymentOrderDetailTripModel holds a trip id and three non-nullable
 * dates, which read as DateTime.MinValue when not set.
 */
using System;

namespace PelriTia.Models
{
    public class DetailModel
    {
    }

    public class PaymentOrderDetailTripModel
    {
        public int Id { get; set; }
        public DateTime ActivationDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public DateTime DateActivated { get; set; }
    }
}
