/*
 * Lists contact entries, each with a name, postal address, optional email, phone, opening hours
 * and icon links. Contacts derives from List and adds no members.
 */
using System.ComponentModel.DataAnnotations;

namespace PelriTia.Models;

public class Contacts : List<ContactDetails>
{
}

public class ContactDetails
{
    public string Name { get; set; }
    public Address Address { get; set; }
    public string? Email { get; set; }
    public string? Telephone { get; set; }
    public string? OpeningHours { get; set; }
    public List<IconLink>? IconLinks { get; set; }
}

public class IconLink
{
    /// <summary>
    /// Title and Url are required members, so an IconLink must set both when created, while Icon
    /// may stay null.
    /// </summary>
    public required string Title { get; set; }
    public string? Icon { get; set; }
    public required string Url { get; set; }
}

public class Address
{
    public string Line1 { get; set; }
    public string Line2 { get; set; }
    public string Town { get; set; }
    public string County { get; set; }
    public string PostCode { get; set; }
}
