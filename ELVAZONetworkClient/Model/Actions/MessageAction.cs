using ELVAZO.NetworkClient.Model.Enums;

namespace ELVAZO.NetworkClient.Model.Actions
{
	/// <summary>
	/// MessageAction
	/// </summary>
	public class MessageAction : ScreenAction
	{
		/// <summary>
		/// Client antwort auf Hostmeldung (for example, if the current control is an errormessage, we pass only standardanswers like "ok" or "cancel")
		/// </summary>
		public MessageAnswer Answer { get; set; }
	}
}
