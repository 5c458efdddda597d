namespace ELVAZO.NetworkClient.Model.Actions
{
	/// <summary>
	/// Aktion zum Lookup
	/// </summary>
	public class LookupAction : ScreenAction
	{
		/// <summary>
		/// Feld für das der Wert benötigt wird.
		/// </summary>
		public ScreenField ScreenField { get; set; }
	}
}
