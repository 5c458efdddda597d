using System.Diagnostics;
using ELVAZO.NetworkClient.Model.Enums;

namespace ELVAZO.NetworkClient.Model
{
	/// <summary>
	/// Container für alle Informationen zu einer einzelnen ELVAZO-Sitzung
	/// </summary>
	public class SessionInfo
	{
		/// <summary>
		/// Zugehörige Client-Konfiguration
		/// </summary>
		public ConfigClient ConfigClient { get; set; }

		/// <summary>
		/// Benutzerkennung welche für den Login benutzt wurde
		/// </summary>
		public string LoginUserId { get; set; }

		/// <summary>
		/// Password welche für den Login benutzt wurde
		/// </summary>
		public string LoginPassword { get; set; }

		/// <summary>
		/// Gibt an ob sich der Benutzer mit einem SingleSignOn-Token angemeldet hat
		/// </summary>
		public bool LoginSingleSignOn { get; set; }

		/// <summary>
		/// SessionToken welche im Zuge des Start benutzt wurde. Falls nicht gesetzt wird ein SessionToken erzeugt. Dieses dient dann für kommende ELVAZO Aufrufe.
		/// </summary>
		public string SessionToken { get; set; }

		/// <summary>
		/// Vom Server unterstützte Features (die Bits von ServerFeature, auch die ohne Namen)
		/// </summary>
		public long ServerFeatures { get; set; }

		/// <summary>
		/// Soll das Ouputfenster der Anwendung unsichtbar sein?
		/// </summary>
		public bool Hidden { get; set; }

		/// <summary>
		/// Wert des Prozess ID. Falls angegeben wird dies übernommen. (Idee in der Umgebung ist das Diasbatchclient mehrmals genutzt wird. Dieses Verhalten wurde genutzt im NCS-Server)
		/// </summary>
		public int ProcessId { get; set; }

		/// <summary>
		/// Process welcher sich durch StartHost ergibt
		/// </summary>
		public Process Process { get; private set; }

		/// <summary>
		/// Default ctor
		/// </summary>
		public SessionInfo()
		{
		}

		/// <summary>
		/// Ausgabe Konfigurationsdaten inkl. Benutzerkennung
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Requires ConfigClient to be set, since ToString is called on it directly. A null
			// LoginUserId just adds nothing after the space.
			return ConfigClient.ToString() + " " + LoginUserId;
		}

		/// <summary>
		/// Setter für das Prozessobjekt
		/// </summary>
		/// <param name="process">Der Process</param>
		public void SetProcess(Process process)
		{
			// This is the only way to assign Process, because its setter is private.
			Process = process;
		}
	}
}
