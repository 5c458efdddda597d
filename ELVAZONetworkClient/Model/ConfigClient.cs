using System;
using System.Xml.Serialization;

namespace ELVAZO.NetworkClient.Model
{
	/// <summary>
	/// Eine Verbindungskonfiguration (Server, Bibliothek, Benutzer)
	/// </summary>
	[Serializable]
	public class ConfigClient
	{
		public string Name { get; set; }

		public string ServerAddress { get; set; }

		public int Port { get; set; }

		public bool UseSsl { get; set; }

		public string Library { get; set; }

		public string LastUserId { get; set; }

		/// <summary>
		/// Address of the single sign-on service (IAuthenticationProvider)
		/// </summary>
		public string AuthenticationServiceUrl { get; set; }

		public int PasswordLevel { get; set; }

		public DateTime LastUsedDate { get; set; }

		/// <summary>
		/// Darstellung; comes from the server or the VB6 registry at each start, so it is not
		/// saved with the configuration.
		/// </summary>
		[XmlIgnore]
		[field: NonSerialized]
		public ConfigPresentation PresentationConfig { get; set; }

		public override string ToString()
		{
			return Name + " (" + ServerAddress + ":" + Port + " " + Library + ")";
		}
	}
}
