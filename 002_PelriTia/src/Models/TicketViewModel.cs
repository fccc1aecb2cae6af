/*
 * Builds view models for tickets and their fares from two source shapes: TicketTypeViewModel and
 * TicketItemModel. The Convert overloads return a flat list with one entry per fare, named "ticket
 * - fare". ConvertToFares(TicketItemModel) instead returns a parent item whose Fares collection
 * holds entries named by the fare alone, and ConvertToFares(TicketViewModel) flattens that parent
 * back into a list. Every per-fare entry copies colours, image, content, terms, purchase flag and
 * dates from the ticket, and takes its id and price from the fare.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Core.Extensions;
using PelriTia.Helpers;

namespace PelriTia.Models;

public class TicketViewModel
{
    public string Image { get; set; }
    public string Name { get; set; }
    public decimal Price { get; set; }
    public string Colour { get; set; }
    public string Colour2 { get; set; }
    public string Content { get; set; }
    public string Terms { get; set; }
    public int Id { get; set; }
    public int? TripId { get; set; }
    public bool CanPurchase { get; set; }
    public ObservableCollection<TicketViewModel> Fares { get; set; }
    public int? MaximumAvailable { get; set; }
    /// <summary>
    /// Null means no cap is known, so the item is not sold out; only a value of zero or below marks
    /// it sold out.
    /// </summary>
    public bool SoldOut => MaximumAvailable is not null && MaximumAvailable <= 0;
    public DateTime? StartDate { get; private set; }
    public DateTime? EndDate { get; private set; }

    [Obsolete]
    public static List<TicketViewModel> Convert(TicketTypeViewModel x)
    {
        return x.Fares.Select(f => Convert(x, f)).ToList();
    }

    public static TicketViewModel Convert(TicketTypeViewModel x, TicketFaresViewModel f)
    {
        // The name joins ticket and fare, e.g. "Day" and "Adult" give "Day - Adult"; a null fare
        // type leaves "Day - ".
        var item = new TicketViewModel
        {
            Name = x.Name + " - " + f.Type,
            Colour = x.Colour,
            Colour2 = x.Colour2,
            Image = ImageHelper.WebImage(x.Image),
            Price = f.Price,
            Content = x.Content,
            Terms = x.Terms,
            Id = f.Id,
            CanPurchase = x.CanPurchase
        };
        // A ticket-level cap overrides the fare's: a null ticket cap with a fare cap of 0 yields 0
        // and SoldOut, but a ticket cap of 5 with a fare cap of 0 yields 5.
        item.MaximumAvailable = x.MaximumAvailable ?? f.MaximumAvailable;
        item.StartDate = x.StartDate;
        item.EndDate = x.EndDate;
        return item;
    }

    /// <summary>
    ///     Convert to a list of fares 
    /// </summary>
    public static List<TicketViewModel> Convert(TicketItemModel x)
    {

        return x.Fares.Select(f => Convert(x, f)).ToList();
    }

    /// <summary>
    /// Convert to a list of fares
    /// </summary>
    public static List<TicketViewModel> ConvertToFares(TicketViewModel x)
    {

        // Expects a parent built by ConvertToFares(TicketItemModel); Fares must be non-null or
        // Select throws.
        return x.Fares.Select(f => ConvertToFare(x, f)).ToList();
    }


    /// <summary>
    /// Convert to a single item with a list of fares
    /// </summary>
    public static TicketViewModel ConvertToFares(TicketItemModel x)
    {

        // Price and MaximumAvailable stay unset on the parent, so it shows a zero price and is
        // never SoldOut; per-fare values live in Fares. A null CanPurchase becomes false.
        return new TicketViewModel()
        {
            Name = x.Name,
            Colour = x.Colour,
            Colour2 = x.ColourSecondary,
            Image = ImageHelper.WebImage(x.Image),
            Content = x.Content,
            Terms = x.Terms,
            Id = x.Id,
            CanPurchase = x.CanPurchase ?? false,
            Fares = x.Fares.Select(f => ConvertFare(x, f)).ToObservableCollection(),
            StartDate = x.StartDate,
            EndDate = x.EndDate
        };
    }

    private static TicketViewModel ConvertFare(TicketItemModel ticket, TicketFareItemModel x)
    {
        // Named by the fare alone because the parent carries the ticket name; the price is the
        // fare's total.
        var item = new TicketViewModel
        {
            Name = x.Name,
            Colour = ticket.Colour,
            Colour2 = ticket.ColourSecondary,
            Price = x.Price.Total,
            Image = ImageHelper.WebImage(ticket.Image),
            Content = ticket.Content,
            Terms = ticket.Terms,
            Id = x.Id,
            CanPurchase = ticket.CanPurchase ?? false
        };
        item.MaximumAvailable = ticket.MaximumAvailable ?? x.MaximumAvailable;
        item.StartDate = ticket.StartDate;
        item.EndDate = ticket.EndDate;
        return item;
    }


    [Obsolete]
    private static TicketViewModel ConvertFare(TicketTypeViewModel ticket, TicketFaresViewModel x)
    {
        // A null fare type becomes an empty name rather than null.
        var item = new TicketViewModel
        {
            Name = x.Type ?? "",
            Colour = ticket.Colour,
            Colour2 = ticket.Colour2,
            Price = x.Price,
            Image = ImageHelper.WebImage(ticket.Image),
            Content = ticket.Content,
            Terms = ticket.Terms,
            Id = x.Id,
            CanPurchase = ticket.CanPurchase
        };
        item.MaximumAvailable = ticket.MaximumAvailable ?? x.MaximumAvailable;
        item.StartDate = ticket.StartDate;
        item.EndDate = ticket.EndDate;
        return item;
    }
    private static TicketViewModel ConvertToFare(TicketViewModel ticket, TicketViewModel fare)
    {
        // Rebuilds a fare entry from the nested form, copying ticket-level fields again so each
        // flattened fare stands alone.
        var item = new TicketViewModel
        {
            Name = fare.Name ?? "",
            Colour = ticket.Colour,
            Colour2 = ticket.Colour2,
            Price = fare.Price,
            Image = ImageHelper.WebImage(ticket.Image),
            Content = ticket.Content,
            Terms = ticket.Terms,
            Id = fare.Id,
            CanPurchase = ticket.CanPurchase
        };
        item.MaximumAvailable = ticket.MaximumAvailable ?? fare.MaximumAvailable;
        item.StartDate = ticket.StartDate;
        item.EndDate = ticket.EndDate;
        return item;
    }


    private static TicketViewModel Convert(TicketItemModel ticket, TicketFareItemModel fare)
    {
        // Matches the TicketTypeViewModel conversion, but takes the price from Price.Total and the
        // second colour from ColourSecondary, and treats a null CanPurchase as false.
        var item = new TicketViewModel
        {
            Name = ticket.Name + " - " + fare.Name,
            Colour = ticket.Colour,
            Colour2 = ticket.ColourSecondary,
            Price = fare.Price.Total,
            Image = ImageHelper.WebImage(ticket.Image),
            Content = ticket.Content,
            Terms = ticket.Terms,
            Id = fare.Id,
            CanPurchase = ticket.CanPurchase ?? false
        };
        item.MaximumAvailable = ticket.MaximumAvailable ?? fare.MaximumAvailable;
        item.StartDate = ticket.StartDate;
        item.EndDate = ticket.EndDate;
        return item;
    }
}
