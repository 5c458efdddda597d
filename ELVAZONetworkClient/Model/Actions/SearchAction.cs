namespace ELVAZO.NetworkClient.Model.Actions
{
	/// <summary>
	/// Aktion zum Suchen
	/// </summary>
	public class SearchAction : ScreenAction
	{
		/// <summary>
		/// Feld für das der Wert benötigt wird.
		/// </summary>
		public ScreenField ScreenField { get; set; }
	}
}
