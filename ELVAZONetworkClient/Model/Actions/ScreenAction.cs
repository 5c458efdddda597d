namespace ELVAZO.NetworkClient.Model.Actions
{
	/// <summary>
	/// Screen action
	/// </summary>
	public abstract class ScreenAction
	{
		/// <summary>
		/// Konstruktor
		/// </summary>
		protected ScreenAction()
		{
		}
	}
}
