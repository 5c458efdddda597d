using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Globalization;

namespace ELVAZO.NetworkClient.Model.Autodiscover
{
	/// <summary>
	/// Autodiscovery
	/// </summary>  
	[System.Xml.Serialization.XmlRootAttribute("elvazo_autodiscovery", Namespace = "", IsNullable = false)]
	[Serializable]
	[XmlType(AnonymousType = true)]
	public class Autodiscovery
	{
		/// <summary>
		/// Servers
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("server")]
		public AutodiscoveryServer[] Servers { get; set; }

		/// <summary>
		/// Date as a string in format yyyyMMddHHmmss
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("date")]
		public string DateString { get; set; }

		/// <summary>
		/// Date
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public DateTime Date { get { return DateTime.ParseExact(DateString, "yyyyMMddHHmmss", CultureInfo.InvariantCulture); } }
	}

	/// <summary>
	/// Server
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true)]
	public class AutodiscoveryServer
	{
		/// <summary>
		/// Name 
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("name")]
		public string Name { get; set; }

		/// <summary>
		/// IP 
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("ip")]
		public string IP { get; set; }

		/// <summary>
		/// Port
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("port")]
		public int Port { get; set; }

		/// <summary>
		/// IsSslActive
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("ssl")]
		public bool IsSslActive { get; set; }

		/// <summary>
		/// Description
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("description")]
		public string Description { get; set; }

		/// <summary>
		/// Authentication service url
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("adservice")]
		public string AuthenticationServiceUrl { get; set; }

        /// <summary>
        /// Password level
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("qpwdlvl")]
        public int PasswordLevel { get; set; }

		/// <summary>
		/// Library
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("library")]
		public AutodiscoveryLibrary[] Libraries { get; set; }
	}

	/// <summary>
	/// Library
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true)]
	public class AutodiscoveryLibrary
	{
		/// <summary>
		/// Name
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("name")]
		public string Name { get; set; }

		/// <summary>
		/// Version
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("version")]
		public decimal Version { get; set; }

		/// <summary>
		/// Description
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("description")]
		public string Description { get; set; }
	}
}
