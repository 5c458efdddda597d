namespace ELVAZO.NetworkClient.Model.Actions
{
	/// <summary>
	/// Aktion um Eigenschaftenseite von einem Desingerelement anzuzeigen.
	/// </summary>
	public class ShowDesignerElementSettingsPageAction : ScreenAction
	{
		/// <summary>
		/// Index innerhalb der ScreenCanvasFields für das entsprechende Element
		/// </summary>
		public int ScreenCanvasFieldIndex { get; set; }
	}
}
