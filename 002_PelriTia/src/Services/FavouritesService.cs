/*
 * Keeps favourite stop codes and service codes as string lists in preferences, under two keys.
 * Each add or remove reads the stored list, changes it, writes the whole list back and returns it.
 */
using PelriTia.Helpers;

namespace PelriTia.Services;

/// <summary>
/// Favourites are kept on the phone, in preferences; each change returns the new list.
/// </summary>
public class FavouritesService : IFavouritesService
{
    const string KEY_FAVOURITE_STOPS = "FavouriteStops";
    const string KEY_FAVOURITE_SERVICES = "FavouriteServices";

    public List<string> Stops() => Get(KEY_FAVOURITE_STOPS);
    public List<string> Services() => Get(KEY_FAVOURITE_SERVICES);

    public List<string> AddStop(string atcocode) => Add(KEY_FAVOURITE_STOPS, atcocode);
    public List<string> RemoveStop(string atcocode) => Remove(KEY_FAVOURITE_STOPS, atcocode);

    public List<string> AddService(string tmc) => Add(KEY_FAVOURITE_SERVICES, tmc);
    public List<string> RemoveService(string tmc) => Remove(KEY_FAVOURITE_SERVICES, tmc);

    /// <summary>
    /// Nothing stored gives a new empty list.
    /// </summary>
    static List<string> Get(string key) => StorageHelper.GetPreference<List<string>>(key) ?? [];

    static List<string> Add(string key, string value)
    {
        var items = Get(key);
        // No duplicates are added, but the list is written back even when unchanged.
        if (!items.Contains(value))
            items.Add(value);
        StorageHelper.SetPreference(key, items);
        return items;
    }

    static List<string> Remove(string key, string value)
    {
        var items = Get(key);
        // Removes only the first match. An absent value still rewrites the list.
        items.Remove(value);
        StorageHelper.SetPreference(key, items);
        return items;
    }
}
