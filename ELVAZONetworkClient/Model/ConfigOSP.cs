namespace ELVAZO.NetworkClient.Model
{
	/// <summary>
	/// Anmeldung für den OS/P Wechsel (Einstellung "*DDXP")
	/// </summary>
	public class ConfigOSP
	{
		public string Adressnummer { get; set; }

		public string Password { get; set; }

		public bool IsDefault { get; set; }
	}
}
