/*
 * Shapes for ticket groups: a response holding an array of groups, a join request carrying a code,
 * and two flags describing join options.
 */
using System.ComponentModel.DataAnnotations;
using PelriTia.Models;

namespace PelriTia.Models
{
    public class TicketGroupsResponseModel
    {
        public GroupResponseItem[] Groups { get; set; }
    }

    public class JoinGroupRequestModel
    {
        public string Code { get; set; }
    }

    public class TicketGroupJoinOptionsModel
    {
        public bool Request { get; set; }
        public bool Code { get; set; }
    }
}
