using System.Xml.Serialization;
using ELVAZO.NetworkClient.Model.Enums;

namespace ELVAZO.NetworkClient.Model.Autodiscover
{
	/// <summary>
	/// Autodiscovery result
	/// </summary>
	public class AutodiscoverResult
	{
		/// <summary>
		/// State
		/// </summary>
		public AutodiscoverMode State { get; set; }

		/// <summary>
		/// Data
		/// </summary>
		public Autodiscovery Data { get; set; }
	}
}
