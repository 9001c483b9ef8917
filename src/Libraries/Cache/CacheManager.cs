/*
 * An in-memory cache keyed by string that stores each payload with an absolute expiry time in Unix
 * seconds. Store computes the expiry from a relative lifetime; Retrieve and HasValidEntryFor
 * report a missing key or an expired entry by throwing, rather than by returning a flag. Expired
 * entries stay in the dictionary until Invalidate or InvalidateAll removes them. Every operation
 * holds the shared locker object while it runs.
 */
namespace velvivan.Libraries.Cache
{
    using System;
    using System.Collections.Generic;
    using velvivan.Libraries.Environment;

    public class CacheManager
    {
        /// <summary>
        /// Hands out the live dictionary, not a copy; reads and writes made through it do not take
        /// locker.
        /// </summary>
        public Dictionary<string, CachedObject> InternalCache => cache;

        private Dictionary<string, CachedObject> cache = new Dictionary<string, CachedObject>();
        /// <summary>
        /// Public, so callers can take the same lock to combine several calls into one atomic step.
        /// </summary>
        public object locker = new object();

        /// <summary>
        /// Whole seconds since the Unix epoch in UTC; the fraction is truncated by the cast to
        /// long.
        /// </summary>
        public long CurrentUnixTimeStamp => (long)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;

        public void InvalidateAll()
        {
            lock (this.locker)
            {
                this.cache.Clear();
            }
        }

        /// <summary>
        /// Overwrites any existing entry for the key. With a current time of 1000 and a lifetime of
        /// 60, the entry expires at 1060.
        /// </summary>
        public void Store(string key, object payload, int relativeExpirationTimeInSeconds)
        {
            lock (this.locker)
            {
                var expirationTime = this.CurrentUnixTimeStamp + relativeExpirationTimeInSeconds;
                this.cache[key] = new CachedObject(payload, expirationTime);
                Env.Instance.Log.Trace($"Stored {key} of type '{payload?.GetType()?.ToString()}' with relativeExpirationTimeInSeconds: {relativeExpirationTimeInSeconds}.");
            }
        }

        public CachedObject Retrieve(string key, bool invalidate = false)
        {
            lock (this.locker)
            {
                if (!this.cache.ContainsKey(key))
                {
                    throw new CacheEntryNotFoundException(key + " not found.");
                }

                var entry = this.cache[key];

                // The entry stays valid up to and including its expiry second: at 1060 this is 0
                // and the entry is returned, while at 1061 it is 1 and the method throws.
                var secondsSinceExpiration = this.CurrentUnixTimeStamp - entry.absoluteExpirationTimeUnixTimeStamp;

                if (secondsSinceExpiration > 0)
                {
                    throw new CacheEntryExpiredException($"{key} expired by {secondsSinceExpiration} seconds.");
                }

                Env.Instance.Log.Trace("Hit " + key + ".");

                if (invalidate)
                {
                    // Invalidate takes the same lock again; C# locks are re-entrant, so this does
                    // not block. The entry is still returned after removal.
                    this.Invalidate(key);
                }

                return entry;
            }
        }

        /// <summary>
        /// Returns the expiry timestamp of a valid entry instead of a bool, and throws under the
        /// same rules as Retrieve.
        /// </summary>
        public long HasValidEntryFor(string key)
        {
            lock (this.locker)
            {
                if (!this.cache.ContainsKey(key))
                {
                    throw new CacheEntryNotFoundException(key + " not found.");
                }

                var secondsSinceExpiration = this.CurrentUnixTimeStamp - this.cache[key].absoluteExpirationTimeUnixTimeStamp;

                if (secondsSinceExpiration > 0)
                {
                    throw new CacheEntryExpiredException($"{key} expired by {secondsSinceExpiration} seconds.");
                }

                return this.cache[key].absoluteExpirationTimeUnixTimeStamp;
            }
        }

        public bool Invalidate(string key)
        {
            lock (this.locker)
            {
                // Returns false when the key was not present, so removing a missing key is
                // harmless.
                var invalidated = this.cache.Remove(key);
                Env.Instance.Log.Trace($"Invalidated key {key} ({invalidated}).");
                return invalidated;
            }
        }
    }
}
