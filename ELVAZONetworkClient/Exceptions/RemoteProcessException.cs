using System;

namespace ELVAZO.NetworkClient.Exceptions
{
    /// <summary>
    /// The server sent what the client cannot process.
    /// </summary>
    [Serializable]
    public class RemoteProcessException : NetworkClientException
    {
        public RemoteProcessException(string message) : base(message)
        {
        }

        public RemoteProcessException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
