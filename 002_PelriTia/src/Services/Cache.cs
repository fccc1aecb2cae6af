/*
 * Wraps IMemoryCache with typed get and set calls keyed by a string or by a CacheKeys enum name,
 * with optional absolute expiry. It also keeps named collections: a list of string keys stored
 * under a CacheKeys entry, so a group of entries can be removed together.
 */
using Microsoft.Extensions.Caching.Memory;

namespace PelriTia.Services;

public class Cache : ICache
{
    private readonly IMemoryCache _memoryCache;

    public Cache(IMemoryCache memoryCache)
    {
        _memoryCache = memoryCache;
    }

    public void SetCache<T>(string key, T value, TimeSpan? expirationTime = null) where T : class
    {
        var cacheEntryOptions = new MemoryCacheEntryOptions();
        // With no expiration given, the entry has no absolute expiry.
        if (expirationTime.HasValue)
            cacheEntryOptions.SetAbsoluteExpiration(expirationTime.Value);
        _memoryCache.Set(key, value, cacheEntryOptions);
    }

    public T? GetCache<T>(string key) where T : class
    {
        // TryGetValue also reports a miss when the stored value is not a T, so a type mismatch
        // returns null.
        if (_memoryCache.TryGetValue(key, out T? cachedData))
        {
            return cachedData;
        }
        else
        {
            // Cache key does not exist, or the data has expired
            Console.WriteLine($"[Cache] Key '{key}' (Type: {typeof(T).Name}) not found in cache.");
            return null;
        }
    }

    /// <summary>
    /// The key is the enum member's name, so an enum key and a string of the same name share one
    /// entry.
    /// </summary>
    public void SetCache<T>(CacheKeys key, T value, TimeSpan? expirationTime = null) where T : class => SetCache(key.ToString(), value, expirationTime);
    public T? GetCache<T>(CacheKeys key) where T : class => GetCache<T>(key.ToString());

    public void ClearCache(CacheKeys key) => _memoryCache.Remove(key.ToString());
    public void AddKeyToCollection(CacheKeys cacheKeyCollection, string cacheKey)
    {
        // Read-modify-write with no de-duplication, so adding a key twice stores it twice. The
        // list is saved without an expiry.
        List<string> keys = GetCache<List<string>>(cacheKeyCollection!) ?? [];
        keys.Add(cacheKey);
        SetCache(cacheKeyCollection, keys);

    }
    public void ExpireCollection(CacheKeys cacheKeyCollection)
    {
        List<string> keys = GetCache<List<string>>(cacheKeyCollection) ?? [];
        // Each tracked entry is removed, then the list is replaced with an empty one so the
        // collection starts fresh.
        keys.ForEach(_memoryCache.Remove);
        SetCache(cacheKeyCollection, new List<string>());
    }
}
