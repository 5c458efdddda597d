namespace ELVAZO.NetworkClient.Model.Actions
{
	/// <summary>
	/// Ausführen des Kommandos
	/// </summary>
	public class ExecuteCommandAction : ScreenAction
	{
		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="command">Aktion die ausgeführt werden soll</param>
		public ExecuteCommandAction(string command)
		{
			// The command is stored exactly as given, without any check, so null is accepted.
			Command = command;
		}

		/// <summary>
		/// Aktion die ausgeführt werden soll
		/// </summary>
		public string Command { get; set; }
	}
}
