/*
 * Groups documents under titled headings. Each document has an optional name, a URL and a
 * DocumentType, and the response wraps the groups in Objects.
 */
using PelriTia.Helpers;

namespace PelriTia.Models;

public class DocumentsResponseModel
{
    public List<DocumentGroupItem> Objects { get; set; }
}

public class DocumentGroupItem
{
    public string Title { get; set; }
    public string SubTitle { get; set; }
    public string? Description { get; set; }
    public List<DocumentItem> Documents { get; set; }
}

public class DocumentItem
{
    public string? Name { get; set; }
    public string Url { get; set; }
    public DocumentType Type { get; set; }
}
