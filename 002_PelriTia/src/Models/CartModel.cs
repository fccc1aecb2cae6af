/*
 * Describes a shopping cart and the inputs sent to change it. The cart holds totals, detail lines
 * pairing a ticket with its fare, a quantity, an optional warning and a promo code result. Inputs
 * give a fare id with a quantity, several of those at once, a fare id with a RemoveAll flag, or a
 * promo code string.
 */
using PelriTia.Helpers;

namespace PelriTia.Models
{
    public class CartModel
    {
        public int OrderId { get; set; }
        public PriceModel OrderTotal { get; set; }
        public PriceModel SubTotal { get; set; }
        public PriceModel DiscountTotal { get; set; }
        public IEnumerable<CartDetailEnitity> Details { get; set; }
        public int Quantity { get; set; }
        public string? WarningMessage { get; set; }
        public PromoCode PromoCode { get; set; }
    }
    public class PromoCode
    {
        /// <summary>
        /// Nullable, so a cart whose promo code has no id can carry none.
        /// </summary>
        public int? Id { get; set; }
        public bool Applied { get; set; }
        public string Message { get; set; }
    }
    public class CartDetailEnitity
    {
        public int Id { get; set; }
        public TicketItemModel Ticket { get; set; }
        public TicketFareItemModel Fare { get; set; }
        public int Quantity { get; set; }
    }
    public class CartItemInputModel
    {
        public int TicketFareId { get; set; }
        public int Quantity { get; set; }
    }
    public class CartTicketItemInputModel
    {
        public int TicketFareId { get; set; }
        public bool RemoveAll { get; set; }
    }
    public class CartItemsInputModel
    {
        public List<CartItemInputModel> Objects { get; set; }
    }
    public class PromocodeInputModel
    {
        public string PromoCode { get; set; }
    }
}
