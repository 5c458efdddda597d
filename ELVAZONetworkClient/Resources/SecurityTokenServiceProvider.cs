/*
 * Gets session tokens and checks single sign-on against a WCF authentication service. Each public
 * call opens a new channel through Connect, which pings the service, then sends claims built from
 * the client configuration and, for tokens, the session login. CheckIntegratedSecurity reports any
 * failure as false. GenerateSessionToken returns a failure result when a manual login cannot
 * connect, and throws LoginFailedException in the other failure cases.
 */
using System;
using System.Reflection;
using System.ServiceModel;
using ELVAZO.NetworkClient.Exceptions;
using ELVAZO.NetworkClient.Model;

namespace ELVAZO.NetworkClient.Resources
{
    public static class SecurityTokenServiceProvider
    {
        private static readonly IElvazoClientLog logger = ElvazoClientLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// The value passed as hostname becomes the host of a fixed URL on port 309, using message
        /// security and a 15 second open timeout. Windows credentials are set only when both user
        /// and password are non-empty; otherwise the process's own Windows identity is used, which
        /// the single sign-on calls depend on.
        /// </summary>
        private static IAuthenticationProvider Connect(string hostname, string user, string password)
        {
            IAuthenticationProvider validator = null;
            var channelFactory = new ChannelFactory<IAuthenticationProvider>(new WSHttpBinding(SecurityMode.Message)
            {
                OpenTimeout = TimeSpan.FromSeconds(15)
            }, new EndpointAddress($"http://{hostname}:309/ELVAZO/AuthenticationService"));
            if (!string.IsNullOrEmpty(user) && !string.IsNullOrEmpty(password))
            {
                channelFactory.Credentials.Windows.ClientCredential.Domain = "";
                channelFactory.Credentials.Windows.ClientCredential.UserName = user;
                channelFactory.Credentials.Windows.ClientCredential.Password = password;
            }
            validator = channelFactory.CreateChannel();
            // The ping forces the connection now, so a server that cannot be reached throws here
            // rather than at the first real call.
            validator.Ping();
            return validator;
        }

        private static AuthenticationClaims CreateClaims(SessionData sessionData)
        {
            // Starts from the configuration claims, then replaces the operating-system user name
            // with the login user id.
            var claims = CreateClaims(sessionData.ConfigClient);
            claims.UserName = sessionData.LoginUserId;
            claims.LoginProgram = sessionData.LoginProgram;
            claims.LoginLicenseKey = sessionData.LoginLicenseKey;
            claims.SingleSignOn = sessionData.LoginSingleSignOn;
            return claims;
        }

        private static AuthenticationClaims CreateClaims(ConfigClient clientConfig)
        {
            var claims = new AuthenticationClaims
            {
                UserName = Environment.UserName,
                ConfigurationName = clientConfig.Name,
                ServerAddress = clientConfig.ServerAddress,
                Library = clientConfig.Library,
                Port = clientConfig.Port,
                UseSsl = clientConfig.UseSsl,
                ClientVersion = version,
                Workstation = Environment.MachineName,
               OperatingSystem = Environment.OSVersion.ToString()
            };

            return claims;
        }

        public static bool CheckIntegratedSecurity(string authenticationServiceUrl, ConfigClient clientConfig)
        {
            try
            {
                IAuthenticationProvider validator = Connect(authenticationServiceUrl,null,null);
                return validator.CheckIntegratedSecurity(CreateClaims(clientConfig));
            }
            catch (Exception ex)
            {
                logger.DebugException(ex, "Single Sign On ist nicht verfügbar.");
                return false;
            }
        }

        public static GetTokenResult GenerateSessionToken(SessionData sessionData)
        {
            IAuthenticationProvider validator = null;
            try
            {
                // This preset failure result is what gets returned when a manual login cannot
                // connect.
                var result = new GetTokenResult()
                {
                    Success = false,
                    Message = "Es ist keine Verbindung zum Anmeldeserver verfügbar."
                };
                if (sessionData.LoginSingleSignOn)
                {
                    validator = Connect(sessionData.ConfigClient.AuthenticationServiceUrl, null, null);
                    result = validator.GetToken(CreateClaims(sessionData));
                    if (!result.Success)
                    {
                        // The outer handler catches this exception and wraps it again, so the
                        // caller sees it as the inner exception.
                        throw new LoginFailedException("Es wurde kein Token generiert.");
                    }
                    return result;
                }

                // For a manual login, connection errors are only logged, so the caller gets the
                // preset result instead of an exception. A result from the server is returned as
                // it is, even when it reports failure.
                try
                {
                    validator = Connect(sessionData.ConfigClient.AuthenticationServiceUrl, sessionData.LoginUserId, sessionData.LoginPassword);
                    if (validator != null)
                    {
                        return validator.GetToken(CreateClaims(sessionData));
                    }
                }
                catch (Exception ex)
                {
                    logger.DebugException(ex, "Fehler bei einer manuellen Authentifizierung am Anmeldeserver.");
                }

                return result;
            }
            catch (Exception ex)
            {
                throw new LoginFailedException("Fehler bei der Authentifizierung am Anmeldeserver.", ex);
            }
        }
    }
}
