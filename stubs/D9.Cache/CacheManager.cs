// Stand-in for D9.Cache's CacheManager, CacheType and IDataCache: only the members this project calls.
using System.Collections.Concurrent;

namespace D9.Cache
{
    /// <summary>
    /// Kind of cache asked for; only the in-process one is used.
    /// </summary>
    public enum CacheType
    {
        LocalCache
    }

    /// <summary>
    /// One cached value under the key the cache was created with.
    /// </summary>
    public interface IDataCache
    {
        T GetData<T>();

        void SetData(object data);
    }

    /// <summary>
    /// Creates caches over one in-memory store shared by the process.
    /// </summary>
    public static class CacheManager
    {
        private static readonly ConcurrentDictionary<string, object> store = new ConcurrentDictionary<string, object>();
        private static volatile bool enabled = true;

        /// <summary>
        /// Turns caching on or off; clear drops every value held so far.
        /// </summary>
        public static void EnableCache(bool enable, bool clear)
        {
            enabled = enable;
            if (clear)
            {
                store.Clear();
            }
        }

        /// <summary>
        /// Cache for the key made of the given parts; caches made with the same parts share their value.
        /// </summary>
        public static IDataCache CreateCache(CacheType type, params string[] keys)
        {
            return new LocalDataCache(type + ":" + string.Join("/", keys));
        }

        private class LocalDataCache : IDataCache
        {
            private readonly string key;

            public LocalDataCache(string key)
            {
                this.key = key;
            }

            public T GetData<T>()
            {
                object value;
                if (enabled && store.TryGetValue(key, out value) && value is T)
                {
                    return (T)value;
                }
                return default(T);
            }

            public void SetData(object data)
            {
                object old;
                if (data == null)
                {
                    store.TryRemove(key, out old);
                }
                else if (enabled)
                {
                    store[key] = data;
                }
            }
        }
    }
}
