/*
 * Carries login and connection details for one session; ToString renders some of them as one line
 * of text.
 */
using System.Globalization;

namespace ELVAZO.NetworkClient.Model
{
    public class AuthenticationClaims
    {
        public string UserName { get; set; }
        public string ConfigurationName { get; set; }
        public string ServerAddress { get; set; }
        public string Library { get; set; }
        public int Port { get; set; }
        public bool UseSsl { get; set; }
        public bool SingleSignOn { get; set; }
        public string ClientVersion { get; set; }
        public string Workstation { get; set; }
        public string OperatingSystem { get; set; }
        public string LoginProgram { get; set; }
        public string LoginLicenseKey { get; set; }

        /// <summary>
        /// UserName, ConfigurationName, Port, UseSsl and LoginLicenseKey are left out of the text;
        /// a null property prints as empty.
        /// </summary>
        public override string ToString()
        {
            // InvariantCulture keeps the formatting independent of the thread's culture; bools
            // print as True or False.
            return string.Format(CultureInfo.InvariantCulture, "Server: {0}, Library: {1}, SingleSignOn: {2}, ClientVersion: {3}, Workstation: {4}, OperatingSystem: {5}, LoginProgram: {6}",
                ServerAddress, Library, SingleSignOn, ClientVersion, Workstation, OperatingSystem, LoginProgram);
        }
    }
}
