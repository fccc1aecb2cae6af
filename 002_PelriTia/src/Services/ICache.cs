/*
 * Typed cache of reference-type values keyed by free strings or CacheKeys members, with an
 * optional expiry per entry; AddKeyToCollection records string keys under a collection that
 * ExpireCollection targets.
 */
namespace PelriTia.Services
{
    public interface ICache
    {
        T GetCache<T>(string key) where T : class;
        void SetCache<T>(string key, T value, TimeSpan? expirationTime = null) where T : class;
        T GetCache<T>(CacheKeys key) where T : class;
        void SetCache<T>(CacheKeys key, T value, TimeSpan? expirationTime = null) where T : class;
        void ClearCache(CacheKeys key);
        void AddKeyToCollection(CacheKeys cacheKeyCollection, string cacheKey);
        void ExpireCollection(CacheKeys cacheKeyCollection);
    }
}
