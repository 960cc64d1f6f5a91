// Stand-in for the Provision caching library (not served by any registry here): the cache
// handler that Startup registers, on System.Runtime.Caching's MemoryCache.
using System;
using System.Runtime.Caching;
using System.Threading.Tasks;

namespace Provision.Interfaces
{
    public class CacheItem<T>
    {
        public bool HasValue { get; set; }
        public T Value { get; set; }
    }

    public interface ICacheHandler
    {
        string CreateKey(params object[] parts);
        Task AddOrUpdate<T>(string key, T value);
        Task<CacheItem<T>> Get<T>(string key);
    }
}

namespace Provision.Providers.MemoryCache
{
    using Provision.Interfaces;

    public class MemoryCacheHandler : ICacheHandler
    {
        /// <summary>
        /// How long an entry stays.
        /// </summary>
        private static readonly TimeSpan Lifetime = TimeSpan.FromMinutes(10);

        private readonly System.Runtime.Caching.MemoryCache _cache = new System.Runtime.Caching.MemoryCache("Provision");

        public string CreateKey(params object[] parts)
        {
            return string.Join("|", parts);
        }

        public Task AddOrUpdate<T>(string key, T value)
        {
            _cache.Set(key, value, DateTimeOffset.Now + Lifetime);
            return Task.CompletedTask;
        }

        public Task<CacheItem<T>> Get<T>(string key)
        {
            var value = _cache.Get(key);
            return Task.FromResult(value is T found ? new CacheItem<T> { HasValue = true, Value = found } : new CacheItem<T>());
        }
    }
}
