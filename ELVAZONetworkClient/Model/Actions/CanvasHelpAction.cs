namespace ELVAZO.NetworkClient.Model.Actions
{
	/// <summary>
	/// Aktion zum Anzeigen des Kontexthilfe für ein Feld erfragen.
	/// </summary>
	public class CanvasHelpAction : ScreenAction
	{
		/// <summary>
		/// ScreenCanvas
		/// </summary>
		public ScreenCanvas ScreenCanvas { get; set; }
	}
}
