namespace ELVAZO.NetworkClient.Model.Actions
{
	/// <summary>
	/// Bildschirm wird komplett neu aufgebaut
	/// </summary>
	public class RebuildScreenAction : ScreenAction
	{
	}
}
