using System.ServiceModel;

using ELVAZO.NetworkClient.Model;

namespace ELVAZO.NetworkClient
{
    /// <summary>
    /// Interface for network authentication which gets connected through an app server.
    /// </summary>
    [ServiceContract]
    public interface IAuthenticationProvider
    {
        /// <summary>
        /// Checks connectivity with the server.
        /// </summary>
        [OperationContract]
        void Ping();

        /// <summary>
        /// Checks for integrated security.
        /// </summary>
        /// <returns><c>true</c> for authenticated user. returns <c>false</c> for no integrated security.</returns>
        /// <exception cref="ArgumentException">Thrown when there are no valid authentication claims.</exception>
        [OperationContract]
        bool CheckIntegratedSecurity(AuthenticationClaims authenticationClaims);

        /// <summary>
        /// Gets a security token with the provided user credentials.
        /// </summary>
        /// <param name="authenticationClaims">Authentication claims for the security token.</param>
        /// <returns>the requested security token.</returns>
        /// <exception cref="DatabaseAccessException">If there was a problem while accessing the database.</exception>
        /// <exception cref="UserAccessException">If the user access has failed.</exception>
        /// <exception cref="Exception">For general exceptions.</exception>
        [OperationContract]
        GetTokenResult GetToken(AuthenticationClaims authenticationClaims);
    }
}
