namespace ELVAZO.NetworkClient.Model.Actions
{
	/// <summary>
	/// Aktion zum Anzeige der Hilfe für ein Feld erfragen.
	/// </summary>
	public class FieldHelpAction : ScreenAction
	{
		/// <summary>
		/// Feld zu dem die Hilfe angezeigt werden soll.
		/// </summary>
		public ScreenField ScreenField { get; set; }
	}
}
