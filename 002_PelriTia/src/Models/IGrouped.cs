/*
 * Lets an item expose a settable Heading string used for grouping.
 */
namespace PelriTia.Models;

public interface IGrouped
{
    public string Heading { get; set; }
}
