namespace PelriTia.Models;

/// <summary>
/// Data with the time it was fetched from the server, so a page can tell fresh data from a copy
/// kept on the phone.
/// </summary>
public class CachedData<T>
{
    public CachedData() { }

    public CachedData(T data)
    {
        Data = data;
        CreatedDate = DateTime.Now;
    }

    public T Data { get; set; }
    public DateTime CreatedDate { get; set; }
}
