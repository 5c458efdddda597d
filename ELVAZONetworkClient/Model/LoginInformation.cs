using System.Collections.Generic;
using System.Xml.Serialization;

namespace ELVAZO.NetworkClient.Model
{
	/// <summary>
	/// What the login dialog offers: the known configurations and the sessions running on this
	/// workstation. Saved as logininfo.xml.
	/// </summary>
	public class LoginInformation
	{
		public List<ConfigClient> Configurations { get; set; }

		public ConfigClient LastUsedConfiguration { get; set; }

		[XmlIgnore]
		public List<SessionInfo> ActiveSessions { get; private set; }

		public LoginInformation()
		{
			this.Configurations = new List<ConfigClient>();
			this.ActiveSessions = new List<SessionInfo>();
		}
	}
}
