namespace PelriTia.Models;

/// <summary>
/// A ticket group (scheme) with the user's membership status and the ways to join it.
/// </summary>
public class GroupResponseItem
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string Image { get; set; }
    public GroupStatus Status { get; set; }
    public TicketGroupJoinOptionsModel JoinOptions { get; set; }
}
