/*
 * Carries the unique code of a ticket to activate.
 */
namespace PelriTia.Models;

public class TicketActivateModel
{
    public string UniqueCode { get; set; }
}
