using System;

namespace ELVAZO.NetworkClient.Exceptions
{
    /// <summary>
    /// A screen definition received from the server is invalid.
    /// </summary>
    [Serializable]
    public class InvalidScreenFileException : NetworkClientException
    {
        public InvalidScreenFileException(string message) : base(message)
        {
        }
    }
}
