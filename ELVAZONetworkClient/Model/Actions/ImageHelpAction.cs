using System.Drawing;

namespace ELVAZO.NetworkClient.Model.Actions
{
	/// <summary>
	/// Aktion zum Anzeigen der Hilfe für ein Bild erfragen.
	/// </summary>
	public class ImageHelpAction : ScreenAction
	{
		/// <summary>
		/// Bild
		/// </summary>
		public ScreenImage ScreenImage { get; set; }

		/// <summary>
		/// Angezeigte Grösse
		/// </summary>
		public Size DisplaySize { get; set; }

		/// <summary>
		/// Skalierung (1 = 100%)
		/// </summary>
		public float Skalierung { get; set; }
	}
}
