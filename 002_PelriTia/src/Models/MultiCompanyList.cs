/*
 * Lists companies, each with a name, a display name and an optional description.
 */
using PelriTia.Helpers;

namespace PelriTia.Models;

public class MultiCompanyList : List<MultiCompany>
{
}

public class MultiCompany
{
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public string? Description { get; set; }
}
