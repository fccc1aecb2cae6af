
/*
 * Response shapes for paged lists: limit, offset and total metadata together with the returned
 * objects, and for feeds also channel fields such as title, link and publication date.
 */
namespace PelriTia.Models
{
    /// <summary>
    /// Paging of a list response.
    /// </summary>
    public class MetaResponse
    {
        public int? Limit { get; set; }
        public int? Offset { get; set; }
        public int? Total { get; set; }
    }

    public class PaginationMeta : MetaResponse
    {
    }

    public class FeedConfigurationModel<T>
    {
        /// <summary>
        /// The default! only silences nullability warnings, so Meta stays null until a value is
        /// assigned.
        /// </summary>
        public MetaResponse Meta { get; set; } = default!;
        public string Title { get; set; }
        public string Link { get; set; }
        public DateTime PubDate { get; set; }
        public string Description { get; set; }
        public string Language { get; set; }
        public IEnumerable<T> Objects { get; set; }
    }

    public class BasicConfigurationModel<T>
    {
        public MetaResponse Meta { get; set; } = default!;
        public IEnumerable<T> Objects { get; set; }
    }
}
