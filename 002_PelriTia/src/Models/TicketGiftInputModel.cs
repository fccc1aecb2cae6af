/*
 * Carries a ticket's unique code and the friend it goes to.
 */
namespace PelriTia.Models;

public class TicketGiftInputModel
{
    public string UniqueCode { get; set; }
    public int FriendId { get; set; }
}
