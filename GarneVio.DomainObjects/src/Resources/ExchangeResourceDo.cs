using System;
using System.Runtime.InteropServices;

namespace GarneVio.DomainObjects.Resources
{
	/// <summary>
	/// Stored Exchange Resource data
	/// </summary>
	[ComVisible(false)]
	public class ExchangeResourceDo : ResourceDo
	{
		private ForceFullBackupType forceFullBackupType;

		/// <summary>
		/// Initializes a new instance of the <see cref="ExchangeResourceDo"/> class.
		/// </summary>
		public ExchangeResourceDo()
		{
			ForceBackupMethod = ForceFullBackupType.Auto;
		}

		/// <summary>
		/// Incremental/Differential Type
		/// </summary>
		[ComVisible(false)]
		public ForceFullBackupType ForceBackupMethod
		{
			[ComVisible(false)]
			get => forceFullBackupType;
			[ComVisible(false)]
			set => forceFullBackupType = value;
		}
	}
}
