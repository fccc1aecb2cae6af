/*
 * Describes a feed as plain data. A channel with a title, link, publish date, description,
 * generator and language holds a list of items. Each item carries its own date, a guid, a
 * free-text When string and a list of affected services with two identifiers and regions.
 */
namespace PelriTia.Models
{
    public class RssListModelModel
    {
        public string Title { get; set; }
        public string Link { get; set; }
        public DateTime PublishedDate { get; set; }
        public string Description { get; set; }
        public string Generator { get; set; }
        public string Language { get; set; }
        public List<RssModelModel> Items { get; set; }
    }

    public class RssModelModel
    {
        public string Title { get; set; }
        public string Link { get; set; }
        public DateTime PublishedDate { get; set; }
        public string Description { get; set; }
        public string Guid { get; set; }
        /// <summary>
        /// When is a string, separate from the DateTime PublishedDate, and no parsing is applied to
        /// it here.
        /// </summary>
        public string When { get; set; }
        public List<RssServiceModel> AffectedServices { get; set; }
    }

    public class RssServiceModel
    {
        public string Title { get; set; }
        public string TicketerId { get; set; }
        public string BushubId { get; set; }
        /// <summary>
        /// Regions is held as a single string rather than as a list.
        /// </summary>
        public string Regions { get; set; }
    }
}
