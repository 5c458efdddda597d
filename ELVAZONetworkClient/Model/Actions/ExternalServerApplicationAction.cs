using ELVAZO.NetworkClient.Model.Enums;

namespace ELVAZO.NetworkClient.Model.Actions
{
	/// <summary>
	/// Aktion zum Starten eines Fremdprogramms.
	/// </summary>
	public class ExternalServerApplicationAction : ScreenAction
	{
		/// <summary>
		/// Programmbezeichnung, die in dieser Funktion im Server hinterlegt ist
		/// </summary>
		public string ProgramName { get; set; }

		/// <summary>
		/// Art des Starts
		/// </summary>
		public ProgramStartType StartType { get; set; }

		/// <summary>
		/// Anzuwendende Funktion
		/// </summary>
		public byte ListFunction { get; set; }
	}
}
