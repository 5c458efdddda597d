using System.ComponentModel;
using ELVAZO.NetworkClient.Model.Enums;

namespace ELVAZO.NetworkClient.Model.Actions
{
	/// <summary>
	/// Aktion auf einem Container
	/// </summary>
	public class ContainerAction : ScreenAction
	{
		/// <summary>
		/// Aktionsart
		/// </summary>
		public ContainerActionType ActionType { get; set; }
	}

	/// <summary>
	/// Aktion auf einem Container
	/// </summary>
	public class ContainerSizeAction : ScreenAction
	{
		/// <summary>
		/// Größe des Containers
		/// </summary>
		public int ContainerSize { get; set; }
	}
}
