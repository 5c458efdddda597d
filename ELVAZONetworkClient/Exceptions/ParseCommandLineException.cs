using System;

namespace ELVAZO.NetworkClient.Exceptions
{
    /// <summary>
    /// The command line cannot be read.
    /// </summary>
    [Serializable]
    public class ParseCommandLineException : NetworkClientException
    {
        public ParseCommandLineException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
