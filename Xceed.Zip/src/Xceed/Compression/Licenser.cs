/*
 * Keeps a process-wide list of registered licenses and checks it whenever a compression stream or
 * engine is created. Setting LicenseKey adds or replaces a license. VerifyLicense makes sure the
 * list has an entry outside design mode. The feature overload also refuses deflate64 unless some
 * registered license allows it, and reports the needed upgrade through the most recently added
 * license.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;

namespace Xceed.Compression
{
  /// <summary>
  /// Specifies the type of feature this stream uses.
  /// </summary>
  public enum FeatureID
  {
    /// <summary>
    /// This constant is used to specify the Deflate feature.
    /// </summary>
    Deflate = 1,

    /// <summary>
    /// This constant is used to specify the Deflate64 feature.
    /// </summary>
    Deflate64,
  }

	[ComVisible( false )]
	public class Licenser
	{
		[ComVisible( false )]
		public static string LicenseKey
		{
			[ComVisible( false )]
			get
			{
				return _licenseKey;
			}
			[ComVisible( false )]
			set
			{
				if( value == null )
					throw new ArgumentNullException( "LicenseKey" );

        // The key is stored only after CreateLicense returns, so an exception from it leaves the
        // previous key in place.
        CreateLicense( value );

				_licenseKey = value;
			}
		}
		#region Privates

		internal static void VerifyLicense()
    {
      // Only a check that finds the list empty adds an entry. Later calls see a non-empty list and
      // do nothing.
      if( ( LicenseList.Count == 0 )
		    && ( LicenseManager.UsageMode != LicenseUsageMode.Designtime ) )
		    CreateLicense( String.Empty );
    }

    internal static void VerifyLicense( FeatureID featureId )
    {
      VerifyLicense();

      // In design mode the list can stay empty, and then no feature is refused.
      if( LicenseList.Count == 0 )
        return;

      String requiredProductVersion = null;

      switch( featureId )
      {
        case FeatureID.Deflate64:
          if( !AllowDeflate64 )
            requiredProductVersion = "Deflate64 feature is available in Xceed Zip for .NET v2.0 or higher";
          break;
        default:
          break;
      }

      if( requiredProductVersion != null )
      {
        // The most recently added license, the last list entry, is the one named in the upgrade
        // message.
        LicenseBase lastLicense = LicenseList[ LicenseList.Count - 1 ] as LicenseBase;
        lastLicense.DisplayFeatureRequireUpgrade( lastLicense.VersionMajor, lastLicense.VersionMinor, lastLicense.Product, requiredProductVersion );

        ExceptionHelper.ThrowLicenseException( null, null, "You are using a v" + lastLicense.VersionMajor + "." + lastLicense.VersionMinor + " registered license key but are accessing the " + requiredProductVersion + "." );
      }
    }

    internal static bool AllowDeflate64
    {
      get
      {
        // Any one license is enough. A list holding Zip 1.0 and Compress 1.0 allows deflate64
        // because of the second entry, while Zip 1.0 alone does not.
        foreach( LicenseBase license in LicenseList )
        {
          switch( license.Product )
          {
            case ( Product.XceedCompressNET ):
              return true;

            case ( Product.XceedZipNET ):
            case ( Product.XceedZipNETCF ):
              if( license.VersionMajor >= 2 )
                return true;
              break;

          }
        }

        return false;
      }
    }

    private static void CreateLicense( string licenseKey )
		{
			LicenseBase newLicense = CompressionLicense.CreateLicense( licenseKey, typeof( Licenser ) );

      // Locked so that concurrent setters do not modify the list at the same time.
      lock( LicenseList.SyncRoot )
			{
				// Removing an entry with the same product and version stops setting the same key
				// twice from creating duplicates, and it moves the new license to the end of the
				// list.
				foreach( CompressionLicense license in LicenseList )
				{
					if( ( license.Product == newLicense.Product )
						&& ( license.VersionMajor == newLicense.VersionMajor )
            && ( license.VersionMinor == newLicense.VersionMinor ) )
					{
						LicenseList.Remove( license );
						break;
					}
				}

				LicenseList.Add( newLicense );
			}
		}
		#endregion

		#region Privates attributes

		private static ArrayList LicenseList = new ArrayList();
		private static string _licenseKey = String.Empty;

		#endregion
	}
}
