using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace GarneVio.DomainObjects.MapDrives
{
	/// <summary>
	/// Stores map drive informations including netwotk source, login, password and drive letter.
	/// </summary>
	[Serializable]
	[DataContract]
	[XmlType(TypeName = "MapDriveInfo")]
	[ComVisible(false)]
	public class MapDriveInfoDo
	{
		private string drive;
		private string networkSource;
		private string cryptedLogin;
		private string cryptedPassword;

		/// <summary>
		/// Gets or sets the drive.
		/// </summary>
		/// <value>The drive.</value>
		[DataMember]
		[XmlAttribute("Drive")]
		[ComVisible(false)]
		public String Drive
		{
			[ComVisible(false)]
			get => drive;
			[ComVisible(false)]
			set => drive = value;
		}

		/// <summary>
		/// Gets or sets the network source.
		/// </summary>
		/// <value>The network source.</value>
		[DataMember]
		[XmlAttribute("NetworkSource")]
		[ComVisible(false)]
		public String NetworkSource
		{
			[ComVisible(false)]
			get => networkSource;
			[ComVisible(false)]
			set => networkSource = value;
		}

		/// <summary>
		/// Gets or sets the login.
		/// </summary>
		/// <value>The login.</value>
		[DataMember]
		[XmlAttribute("CryptedLogin")]
		[ComVisible(false)]
		public String CryptedLogin
		{
			[ComVisible(false)]
			get => cryptedLogin;
			[ComVisible(false)]
			set => cryptedLogin = value;
		}

		/// <summary>
		/// Gets or sets the password.
		/// </summary>
		/// <value>The password.</value>
		[DataMember]
		[XmlAttribute("CryptedPassword")]
		[ComVisible(false)]
		public String CryptedPassword
		{
			[ComVisible(false)]
			get => cryptedPassword;
			[ComVisible(false)]
			set => cryptedPassword = value;
		}
	}
}
