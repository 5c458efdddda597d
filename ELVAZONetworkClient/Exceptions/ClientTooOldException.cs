using System;

namespace ELVAZO.NetworkClient.Exceptions
{
    /// <summary>
    /// The server requires a newer client.
    /// </summary>
    [Serializable]
    public class ClientTooOldException : NetworkClientException
    {
        public ClientTooOldException(Version requiredVersion)
            : base("Der Server benötigt die Client-Version " + requiredVersion + " oder höher.")
        {
        }
    }
}
