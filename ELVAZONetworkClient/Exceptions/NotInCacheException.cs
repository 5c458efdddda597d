using System;

namespace ELVAZO.NetworkClient.Exceptions
{
    /// <summary>
    /// A file is not in the local cache.
    /// </summary>
    [Serializable]
    public class NotInCacheException : NetworkClientException
    {
        public NotInCacheException(string message) : base(message)
        {
        }

        public NotInCacheException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
