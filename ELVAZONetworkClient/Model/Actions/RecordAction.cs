using ELVAZO.NetworkClient.Model.Enums;

namespace ELVAZO.NetworkClient.Model.Actions
{
	/// <summary>
	/// Popup-Funktion auf einem Datensatz des Containers
	/// </summary>
	public class RecordAction : ScreenAction
	{
		/// <summary>
		/// Gewählter Datensatz
		/// </summary>
		public ScreenRecord ChosenRecord { get; set; }

		/// <summary>
		/// Gewählte Popup-Funktion
		/// </summary>
		public ScreenFunction ChosenPopup { get; set; }

		/// <summary>
		/// Stellung des Datensatzes in einer Mehrfachauswahl
		/// </summary>
		public RecordActionMarkierung Markierung { get; set; }

		/// <summary>
		/// Anzahl gewählter Datensätze
		/// </summary>
		public int RecordCount { get; set; }
	}
}
