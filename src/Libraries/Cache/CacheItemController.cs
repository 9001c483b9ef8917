namespace velvivan.Libraries.Cache
{
    using System;
    using System.Collections.Generic;
    using velvivan.Libraries.Network;
    using velvivan.Libraries.Session;

    /// <summary>
    /// Base of the data controllers: reads go through the shared cache of LocalEnv under Key, and
    /// a missing or expired entry is fetched from the server and stored for
    /// cacheExpirationTimeInSeconds. The controllers themselves keep no cached state.
    /// </summary>
    public abstract class CacheItemController<T> : RestApi
    {
        private const int MaxTries = 3;

        protected int cacheExpirationTimeInSeconds;

        protected CacheItemController(int cacheExpirationTimeInSeconds)
        {
            this.cacheExpirationTimeInSeconds = cacheExpirationTimeInSeconds;
        }

        protected abstract string Key { get; }

        protected abstract T FetchData();

        protected abstract void UpdateData(Dictionary<string, object> model);

        /// <summary>
        /// Returns the cached data, fetching and storing it when the entry is missing or expired.
        /// A null fetch is returned as is and not stored, so the next call fetches again.
        /// </summary>
        /// <exception cref="CacheEntryNotCasteableException">The entry holds no T.</exception>
        /// <exception cref="CacheMaxTriesException">The stored entry kept disappearing.</exception>
        public T GetData()
        {
            var cache = LocalEnv.Instance.CacheManager;
            var key = this.Key;

            for (var tries = 0; tries < MaxTries; tries++)
            {
                CachedObject entry;
                try
                {
                    entry = cache.Retrieve(key);
                }
                catch (Exception e) when (e is CacheEntryNotFoundException or CacheEntryExpiredException)
                {
                    var data = this.FetchData();
                    if (data == null)
                    {
                        return default;
                    }

                    cache.Store(key, data, this.cacheExpirationTimeInSeconds);
                    continue;
                }

                if (entry.Payload is T payload)
                {
                    return payload;
                }

                throw new CacheEntryNotCasteableException($"{key} holds '{entry.Payload?.GetType()}', not '{typeof(T)}'.");
            }

            throw new CacheMaxTriesException($"{key} was gone again after each of {MaxTries} fetches.");
        }

        /// <summary>
        /// Sends the update, then drops this controller's entry, or every entry when the change
        /// shows in other controllers' data too (a card state, a premium purchase, a read dialog).
        /// </summary>
        public void UpdateDataAndInvalidateCache(Dictionary<string, object> model, bool invalidateAll = false)
        {
            this.UpdateData(model);

            if (invalidateAll)
            {
                LocalEnv.Instance.CacheManager.InvalidateAll();
            }
            else
            {
                this.Invalidate();
            }
        }

        protected void Invalidate()
        {
            LocalEnv.Instance.CacheManager.Invalidate(this.Key);
        }
    }
}
