namespace velvivan.Libraries.Cache
{
    /// <summary>
    /// One cache entry: what was stored and the Unix time in seconds after which it is expired.
    /// </summary>
    public class CachedObject
    {
        public readonly object Payload;
        public long absoluteExpirationTimeUnixTimeStamp;

        public CachedObject(object payload, long absoluteExpirationTimeUnixTimeStamp)
        {
            this.Payload = payload;
            this.absoluteExpirationTimeUnixTimeStamp = absoluteExpirationTimeUnixTimeStamp;
        }
    }
}
