/*
 * Describes which product licenses the compression code accepts, for use by Licenser.
 */
using System;
using System.Runtime.InteropServices;
using Xceed.Utils.Licensing;

namespace Xceed.Compression
{
  /// <summary>
  /// Instances can be made only through CreateLicense, because the constructor is private.
  /// </summary>
  internal class CompressionLicense : LicenseBase
  {
    [ComVisible( false )]
    public static LicenseBase CreateLicense( string licenseKey, Type licenserType )
    {
      // A license whose key comes back null or empty is reported as null instead of being
      // returned, so callers must handle a null result.
      LicenseBase license = new CompressionLicense( licenseKey, licenserType );

      if( ( license.LicenseKey == null ) || ( license.LicenseKey.Length == 0 ) )
        return null;

      return license;
    }

    private CompressionLicense( string licenseKey, Type licenserType )
      : base( licenseKey, licenserType )
    {
    }

    /// <summary>
    /// Each access builds a new array of accepted product and version pairs, listed from newest to
    /// oldest for each product.
    /// </summary>
    protected override LicenseBase.ProductVersion[] AllowedVersions
    {
      get
			{
				return new ProductVersion[]
												 {
												 	new ProductVersion( Product.XceedZipNET, 3, 2 ),
                  new ProductVersion( Product.XceedZipNET, 3, 1 ),
                  new ProductVersion( Product.XceedZipNET, 3, 0 ),
                  new ProductVersion( Product.XceedZipNET, 2, 3 ),
                  new ProductVersion( Product.XceedZipNET, 2, 2 ),
                  new ProductVersion( Product.XceedZipNET, 2, 1 ),
                  new ProductVersion( Product.XceedZipNET, 2, 0 ),
                  new ProductVersion( Product.XceedZipNET, 1, 0 ),
                  new ProductVersion( Product.XceedFtpNET, 3, 2 ),
                  new ProductVersion( Product.XceedFtpNET, 3, 1 ),
                  new ProductVersion( Product.XceedFtpNET, 3, 0 ),
                  new ProductVersion( Product.XceedCompressNET, 1, 0 )
												 };
			}
    }

    /// <summary>
    /// Only the 3.2 versions of the two products are listed as latest.
    /// </summary>
    protected override LicenseBase.ProductVersion[] LatestVersions
    {
      get
			{
				return new ProductVersion[]
												 {
													 new ProductVersion( Product.XceedZipNET, 3, 2 ),
													 new ProductVersion( Product.XceedFtpNET, 3, 2 )
												 };
			}
    }

    protected override Type LicenseeType
    {
    	// Ties the license to Licenser, the class that runs the checks.
    	get { return typeof( Licenser ); }
    }
  }
}
