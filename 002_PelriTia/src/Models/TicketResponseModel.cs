/*
 * Describes a single ticket returned by the server: its barcode, activation, expiry and refresh
 * times, usage count and remaining activations. It also carries the ticket's order status, product
 * details and owning user. TicketResponseModel only wraps the TicketItem, and the other classes
 * are nested pieces of it. TicketInfoEntity merges ticket-level and fare-level details into one
 * flat shape.
 */
using System;

namespace PelriTia.Models;

public class TicketResponseModel
{
    public TicketItem Ticket { get; set; }
}

public class TicketItem
{
    public BarcodeModel Barcode { get; set; }
    public DateTime ActivatedDate { get; set; }
    public DateTime ExpiryDate { get; set; }
    public DateTime RefreshDate { get; set; }
    /// <summary>
    /// Nullable, unlike the other dates, so an absent value can be told apart from a real time.
    /// </summary>
    public DateTime? ActivationAfterDate { get; set; }
    public string UniqueCode { get; set; }
    public int UsedCount { get; set; }
    /// <summary>
    /// Three states: paid, not paid, or not reported.
    /// </summary>
    public bool? Paid { get; set; }
    public ActivationItem Activations { get; set; }
    public OrderDetailStatus Status { get; set; }
    public TicketInfoEntity Details { get; set; }
    public UserEntity User { get; set; }
     
}

public class ActivationItem
{
    public int Remaining { get; set; }
    public int Total { get; set; }
}

public class BarcodeModel
{
    public string Raw { get; set; }
    public Base64Model Base64 { get; set; }
}

public class UserEntity
{
    public string Id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string FullName { get; set; }
    public ImageModel Image { get; set; }
}

public class ImageModel
{
    public string Url { get; set; }
    public Base64Model Base64 { get; set; }
}

public class TicketInfoEntity
{
    //Ticket
    public int Id { get; set; }
    public string Name { get; set; }

    //Fare
    public string Fare { get; set; }
    public decimal Price { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public string PrimaryColour { get; set; }
    public string SecondaryColour { get; set; }
    public string ExternalCode { get; set; }

    public int ValidTimes { get; set; }
 
    public int MaximumPassengers { get; set; }
    public string Terms { get; set; }
    public string Description { get; set; }
    public ImageModel Image { get; set; }
    public string Category { get; set; }
     
    /// <summary>
    /// True for every Theme value other than ThemeType.None; recomputed from Theme on each read.
    /// </summary>
    public bool HasTheme => Theme != ThemeType.None;
    public ThemeType Theme { get; set; }
    public TicketFareBannerType Banner { get; set; }
    
}
