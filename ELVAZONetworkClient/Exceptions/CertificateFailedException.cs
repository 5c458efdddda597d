using System;

namespace ELVAZO.NetworkClient.Exceptions
{
    /// <summary>
    /// The server's certificate was not accepted.
    /// </summary>
    [Serializable]
    public class CertificateFailedException : NetworkClientException
    {
        public CertificateFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
