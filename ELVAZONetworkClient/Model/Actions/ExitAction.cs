namespace ELVAZO.NetworkClient.Model.Actions
{
	/// <summary>
	/// Programm bzw. Sitzung beenden
	/// </summary>
	public class ExitAction : ScreenAction
	{
		/// <summary>
		/// Windows wird heruntergefahren
		/// </summary>
		public bool SystemIsShuttingdown { get; set; }
	}
}
