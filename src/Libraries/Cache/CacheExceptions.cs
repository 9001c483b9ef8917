namespace velvivan.Libraries.Cache
{
    using System;

    public class CacheEntryNotFoundException : Exception
    {
        public CacheEntryNotFoundException(string message) : base(message)
        {
        }
    }

    public class CacheEntryExpiredException : Exception
    {
        public CacheEntryExpiredException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The entry under a controller's key holds something other than the controller's T.
    /// </summary>
    public class CacheEntryNotCasteableException : Exception
    {
        public CacheEntryNotCasteableException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// GetData fetched and stored the data several times, and each time the entry was gone again
    /// before it could be read.
    /// </summary>
    public class CacheMaxTriesException : Exception
    {
        public CacheMaxTriesException(string message) : base(message)
        {
        }
    }
}
