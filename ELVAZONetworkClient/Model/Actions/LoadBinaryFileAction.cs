using System.IO;

namespace ELVAZO.NetworkClient.Model.Actions
{
	/// <summary>
	/// Aktion zum direkten Nachladen von Dateiinhalten
	/// </summary>
	public class LoadBinaryFileAction: ScreenAction
	{
		/// <summary>
		/// Name der Datei
		/// </summary>
		public string FileName { get; set; }

		/// <summary>
		/// Stream in den der Inhalt geschrieben werden soll
		/// </summary>
		public Stream TargetStream { get; set; }
	}
}
