/*
 * Keeps a static list of licenses, one per product and major/minor version. Setting LicenseKey, or
 * the first VerifyLicense call outside design time, builds a license and adds it, replacing any
 * older one that matches.
 */
#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;

using Xceed.Utils.Licensing;

#endregion

namespace Xceed.FileSystem
{
	[ComVisible( false )]
	public class Licenser
	{
		[ComVisible( false)]
		public static string LicenseKey
		{
			[ComVisible( false)]
			get
			{
				return _licenseKey;
			}

			[ComVisible( false)]
			set
			{
				if( null == value )
					throw new ArgumentNullException( "LicenseKey" );

				// The license is built before the key is stored, so if building throws, the
				// previous key stays in place.
				CreateNewLicense( value );

				_licenseKey = value;
			}
		}

		internal static void VerifyLicense()
		{
			// If no license was registered yet, create one outside of design time.
			if( ( LicenseList.Count == 0 )
				&& ( LicenseManager.UsageMode != LicenseUsageMode.Designtime ) )
				CreateNewLicense( string.Empty );
		}

		private static void CreateNewLicense( String licenseKey )
		{
			var NewLicense = FileSystemLicense.CreateLicense( licenseKey, typeof( Licenser ) );

			lock( LicenseList.SyncRoot )
			{
				// Get rid of old licenses
				foreach( FileSystemLicense License in LicenseList )
				{
					if(    ( License.Product == NewLicense.Product )
						&& ( License.VersionMajor == NewLicense.VersionMajor )
						&& ( License.VersionMinor == NewLicense.VersionMinor ) )
					{
						// Only the first match is removed, and the loop stops at once because
						// changing the list while enumerating it would break the enumerator.
						LicenseList.Remove( License );
						break;
					}
				}

				LicenseList.Add( NewLicense );
			}
		}
		private static ArrayList LicenseList = new ArrayList();
		private static string _licenseKey = string.Empty;
	}
}
