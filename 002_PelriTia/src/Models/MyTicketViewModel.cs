/*
 * Holds a purchased ticket for display: the order, buyer, ticket artwork and colours, price,
 * activation and expiry details, with barcode data and a scanner flag in the outer model.
 * Base64Model holds image URI parts and prints as its FullUri.
 */
using System;

namespace PelriTia.Models
{
    public class MyTicketViewModel
    {
        public MyTicketDetailsModel TicketDetail{ get; set; }
        public string BarcodeData { get; set; }
        public bool HasScanner { get; set; }
    }

    public class MyTicketDetailsModel
    {
        public int OrderId { get; set; }
        public DateTime OrderDate { get; set; }
        public int PaymentOrderId { get; set; }

        public string UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// String.Format treats a null argument as empty, so a missing first name gives a leading
        /// space: null and Smith give " Smith".
        /// </summary>
        public string FullName { get { return String.Format("{0} {1}", FirstName, LastName); } }
        public string UserImage { get; set; }
        public Base64Model UserImage64 { get; set; }

        public int TicketId { get; set; }
        /// <summary>
        /// Joins TicketName and TicketPriceName with a space on each read, so Day and Adult give
        /// Day Adult.
        /// </summary>
        public string Name { get => String.Format("{0} {1}", TicketName, TicketPriceName); }
        public string TicketName { get; set; }
        public string TicketImage { get; set; }
        public string TicketImageMobile { get; set; }
        public Base64Model TicketImage64 { get; set; }
        public Base64Model TicketImageMobile64 { get; set; }
        public string TicketTerms { get; set; }
        public string TicketColour { get; set; }
        public string TicketColour2 { get; set; }

        public int TicketPriceId { get; set; }
        public string TicketPriceName { get; set; }
        /// <summary>
        /// Activated and Expired are stored flags, not worked out from the dates below; those dates
        /// are value types, so missing data reads as DateTime.MinValue.
        /// </summary>
        public bool Activated { get; set; }
        public DateTime ActivatedDate { get; set; }
        public DateTime PurchasedDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public string UniqueTicketId { get; set; }
        public string SecurityCode { get; set; }
        public bool Expired { get; set; }
        public decimal Price { get; set; }
        public string TicketShortCode { get; set; }
        public string TicketWatermark { get; set; }
        public string CompanyLogo { get; set; }
        public string CompanyName { get; set; }
        public int CompanyTicketerId { get; set; }
    }

    public class Base64Model
    {
        public string Uri { get; set; }
        public string Extension { get; set; }
        public string FullUri { get; set; }

        /// <summary>
        /// Binding or interpolating a Base64Model therefore shows FullUri, not Uri or Extension.
        /// </summary>
        public override string ToString()
        {
            return FullUri;
        }
    }



}
