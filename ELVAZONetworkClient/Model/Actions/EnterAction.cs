namespace ELVAZO.NetworkClient.Model.Actions
{
	/// <summary>
	/// Aktion ausführen leere Infozeile
	/// </summary>
	public class EnterAction : ScreenAction
	{
	}
}
