namespace ELVAZO.NetworkClient.Model.Actions
{
	/// <summary>
	/// Funktion (Button) der Maske ausführen
	/// </summary>
	public class FunctionAction : ScreenAction
	{
		/// <summary>
		/// Gewählte Funktion
		/// </summary>
		public ScreenFunction ChosenFunction { get; set; }
	}
}
