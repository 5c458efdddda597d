namespace ELVAZO.NetworkClient.Model.Actions
{
	/// <summary>
	/// Dialog für Lade/Speicher-Aktion
	/// </summary>
	public class DialogAction : ScreenAction
	{
		/// <summary>
		/// Dateiname
		/// </summary>
		public string File { get; set; }

		/// <summary>
		/// Dateityp
		/// </summary>
		public int FilterIndex { get; set; }
	}
}
