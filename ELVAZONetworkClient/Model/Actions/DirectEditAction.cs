namespace ELVAZO.NetworkClient.Model.Actions
{
	/// <summary>
	/// AKtion zur Direkteditierung
	/// </summary>
	public class DirectEditAction : ScreenAction
	{
		/// <summary>
		/// Feld für das der Wert benötigt wird.
		/// </summary>
		public ScreenField ScreenField { get; set; }
	}
}
