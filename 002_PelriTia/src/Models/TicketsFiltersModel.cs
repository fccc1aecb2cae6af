/*
 * Shapes the ticket group and filter responses. Each filter has a title, a key, a ControlType and
 * a list of title/value options.
 */
namespace PelriTia.Models
{
    public class TicketGroupModel
    {
        public MetaResponse Meta { get; set; }
        public List<GroupResponseItem> Objects { get; set; }
    }


    public class TicketTagsResponseModel
    {
        /// <summary>
        /// Unlike the group response, the tags response has no Meta, only its filter objects.
        /// </summary>
        public IEnumerable<TicketFilterModel> Objects { get; set; }
    }

    public class TicketFilterModel
    {
        public string Title { get; set; }
        public string Key { get; set; }
        public ControlType Type { get; set; }
        public IEnumerable<TicketFilterItemModel> Objects { get; set; }
    }

    public class TicketFilterItemModel
    {
        public string Title { get; set; }
        public string Value { get; set; }
    }
}
