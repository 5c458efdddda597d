using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;

namespace ELVAZO.NetworkClient
{
    /// <summary>
    /// Interface for network authentication.
    /// </summary>
    [ServiceContract]
    public interface IAuthenticationService
    {
        /// <summary>
        /// Checks connectivity with the server.
        /// </summary>
        [OperationContract]
        void Ping();

        /// <summary>
        /// Checks the validity of a login token.
        /// </summary>
        /// <param name="user">Username.</param>
        /// <param name="token">Security token.</param>
        /// <returns>Information about the token.</returns>
        [OperationContract]
        [WebGet(UriTemplate = "CheckToken?user={user}&token={token}")]
        Message CheckToken(string user, string token);
    }
}
