/*
 * Shapes a ticket configuration response: Meta plus a list of ticket items. Each item holds
 * display content, images, colours, fares, purchase and validity limits, a date window, tags,
 * regions and valid routes. Fares nest a PriceModel that pairs a decimal total with a ready-made
 * display string.
 */
namespace PelriTia.Models
{
    public class TicketsConfigurationModel
    {
        public MetaResponse Meta { get; set; }
        public List<TicketItemModel> Objects { get; set; }
    }

    public class TicketItemModel
    {
        public string Url { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        public string Terms { get; set; }
        public string Image { get; set; }
        public string MobileImage { get; set; }
        public string Category { get; set; }
        public string Colour { get; set; }
        public string ColourSecondary { get; set; }
        /// <summary>
        /// Fares holds structured entries while FaresList is a separate string, and nothing here
        /// keeps the two in step.
        /// </summary>
        public IEnumerable<TicketFareItemModel> Fares { get; set; }
        public string FaresList { get; set; }
        /// <summary>
        /// The nullable flags and counts let a missing value stay null instead of falling back to
        /// false or zero.
        /// </summary>
        public bool? CanPurchase { get; set; }
        public int? MaximumAvailable { get; set; }
        public bool? Active { get; set; }
        public int? ValidMinutes { get; set; }
        public int? ValidLength { get; set; }
        public string ExternalTicketCode { get; set; }
        public int? Activations { get; set; }
        /// <summary>
        /// StartDate and EndDate are both nullable, so either end of the validity window may be
        /// absent.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public List<TicketTagModel> Tags { get; set; }
        public List<TicketRegionModel> Regions { get; set; }
        public List<string> ValidRoutes { get; set; }
    }

    public class TicketFareItemModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public PriceModel Price { get; set; }
        public int? ValidScans { get; set; }
        /// <summary>
        /// MaximumAvailable appears at both the ticket and the fare level, and each is kept
        /// independently.
        /// </summary>
        public int? MaximumAvailable { get; set; }
        public int? MaximumPassengers { get; set; }
    }


    public class TicketTagModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Order { get; set; }
    }

    public class TicketRegionModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
    public class PriceModel
    {
        /// <summary>
        /// Total is a decimal so the amount stays exact, while DisplayTotal, Symbol and Currency
        /// are kept as given, with no formatting applied here.
        /// </summary>
        public decimal Total { get; set; }
        public string DisplayTotal { get; set; }
        public string Symbol { get; set; }
        public string Currency { get; set; }
    }
}
