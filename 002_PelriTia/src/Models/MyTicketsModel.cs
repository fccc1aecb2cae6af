/*
 * Shapes the ticket-order data. A paged orders response holds orders, each order holds its
 * tickets, and each ticket carries activation counts, dates, status, traveller and trips.
 * OrderItemViewModel adds read-only properties derived from its ticket list for display, so they
 * always reflect the current Tickets value.
 */
using PelriTia.Models;
using Action = PelriTia.Models.Action;

namespace PelriTia.Models;

public class ActivationModel
{
	public int Total { get; set; }
	public int ActivatedCount { get; set; }
	public int ActivationsRemaining { get; set; }
}

public class Amount
{
	public double Total { get; set; }
	public string DisplayTotal { get; set; }
	public string Symbol { get; set; }
	public string Currency { get; set; }
}

public class OrdersResponseModel
{
	public PaginationMeta Meta { get; set; }
    public List<OrderItemViewModel> Objects { get; set; }
    public bool? UserHasImage { get; set; }
}

public class OrderItemViewModel
{
    public int Id { get; set; }
    public PriceModel Amount { get; set; }
    public PriceModel AmountVatPaid { get; set; }
    public PriceModel Discount { get; set; }
    public bool Complete { get; set; }
    public DateTime Date { get; set; }
    public List<MyTicketItemModel> Tickets { get; set; }

    /// <summary>
    /// Example: with 3 tickets, TicketsCount is 3, TicketsCountMinusFirst is 2 and
    /// HasMoreThanOneTicket is true. FirstTicket uses a null-conditional, so it yields null when
    /// Tickets is null or empty.
    /// </summary>
    public int TicketsCount => Tickets.Count;
    public MyTicketItemModel FirstTicket => Tickets?.FirstOrDefault();
    public int TicketsCountMinusFirst => Tickets.Count - 1;
    public bool HasMoreThanOneTicket => (Tickets.Count > 1);
    public object BusPass { get; set; }
    public bool? Pending { get; set; }
}

public class MyTicketItemModel
{
    public OrderTicketDetail Ticket { get; set; }
    public int Id { get; set; }
    public bool Activated { get; set; }
    public DateTime? ActivatedDate { get; set; }
    public DateTime? ActivationAfterDate { get; set; }
    public string TicketCode { get; set; }
    public DateTime PurchasedDate { get; set; }
    public ActivationModel Activations { get; set; }
    public bool IsTraveller { get; set; }
    public UserModel Traveller { get; set; }
    public bool? Paused { get; set; }
    public DateTime MustActivateBefore { get; set; }
    /// <summary>
    /// Internal, so only code in the same assembly can read or set it.
    /// </summary>
    internal bool? Cancelled { get; set; }
    public TicketStatus Status { get; set; }
    /// <summary>
    /// No access modifier, so it is private to this class.
    /// </summary>
    bool? Pending { get; set; }
    public bool? Paid { get; set; }
    public int? BusPassId { get; set; }
    public List<TicketTripV2Model> Trips { get; set; }
}
