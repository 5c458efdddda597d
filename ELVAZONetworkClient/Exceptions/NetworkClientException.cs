/*
 * Serves as the common base of the client's exception types, which pass either a message alone or
 * a message together with the exception that caused it.
 */
using System;

namespace ELVAZO.NetworkClient.Exceptions
{
    /// <summary>
    /// Error of the network client.
    /// </summary>
    [Serializable]
    public class NetworkClientException : Exception
    {
        public NetworkClientException(string message) : base(message)
        {
        }

        public NetworkClientException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
