using System;

namespace ELVAZO.NetworkClient.Exceptions
{
    /// <summary>
    /// The login or the connection to the server failed.
    /// </summary>
    [Serializable]
    public class LoginFailedException : NetworkClientException
    {
        public LoginFailedException(string message) : base(message)
        {
        }

        public LoginFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
