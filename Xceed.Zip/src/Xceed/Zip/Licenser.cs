/*
 * Keeps a static list of license objects built from keys and answers, per feature, whether any
 * stored license permits it. Setting LicenseKey builds a license, where CreateLicense replaces an
 * earlier one with the same product and version, then stores the key and forwards it to the
 * Compression and FileSystem licensers. VerifyLicense(featureId) first makes sure the list has an
 * entry at runtime, then reads the matching Allow property. On refusal it shows an upgrade notice
 * through the newest license and throws a license exception. Each Allow property returns true when
 * any single license in the list qualifies.
 */
using System;
using System.ComponentModel;
using Xceed.Compression;
using Xceed.FileSystem;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;

namespace Xceed.Zip {
	/// <summary>
	/// Contains the license key for the Licensed Features.
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute( false )]
	public class Licenser {

		/// <summary>
		/// Gets or sets the License Key.
		/// </summary>
		[System.Runtime.InteropServices.ComVisibleAttribute( false )]
		static public string LicenseKey {
            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
			get { return _licenseKey; }
            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
			set { 

                // Null is rejected before anything else runs, so the stored key is never null.
                if( value == null )
                    throw new ArgumentNullException( "LicenseKey" );
                
                // The license is built before the key is stored, so if building it throws,
                // _licenseKey and the two other licensers keep their previous values.
                CreateLicense( value );
                _licenseKey = value;

                // The same key is pushed to the compression and file-system licensers, so one
                // assignment covers all three.
                Xceed.Compression.Licenser.LicenseKey = _licenseKey;
                Xceed.FileSystem.Licenser.LicenseKey = _licenseKey;
			}
		}

		/// <summary>
		/// Adds a license built from an empty key only when no license exists yet and
		/// LicenseManager reports Runtime usage; in any other usage mode the list can stay empty.
		/// </summary>
		internal static void VerifyLicense() {
			//when the VerifyLicense() is used and the LicenseList is not initialised
			//		 the following will be executed,if Licenser.LicenseKey is never 
			//		 assigned in the app or the web page because at this point
			//		 there is no license and the programmer did not assignedd a license
			//		 and hit the run mode.
            if( LicenseList.Count == 0 && LicenseManager.UsageMode == LicenseUsageMode.Runtime )
                CreateLicense( string.Empty );
		}

		internal static void VerifyLicense( FeatureID featureId ) {
			Licenser.VerifyLicense();
            // The list is still empty only outside Runtime usage, and in that case every feature
            // passes without a check.
            if( LicenseList.Count == 0 )
                return;

			string featureMessage = null;
            // Only these six features are gated; any other FeatureID returns at default and is
            // always allowed.
            switch( featureId ) {
                case FeatureID.Deflate64:
                    if( !Licenser.AllowDeflate64 )
                        featureMessage = "Deflate64 feature available in Xceed Zip for .NET v2.0 or higher";
                    break;

                case FeatureID.ExtraHeaders:
                    if( !Licenser.AllowExtraHeaders )
                        featureMessage = "Extra Headers feature available in Xceed Zip for .NET v2.2 or higher";
                    break;

                case FeatureID.Sfx:
                    if( !Licenser.AllowSFX )
                        featureMessage = "Self-Extracting feature available in Xceed Zip for .NET v2.0 or higher";
                    break;

                case FeatureID.Spanning:
                    if( !Licenser.AllowSpanning )
                        featureMessage = "Splitting and Spanning features available in Xceed Zip for .NET v2.0 or higher";
                    break;

                case FeatureID.Zip64:
                    if( !Licenser.AllowZip64 )
                        featureMessage = "Zip64 format feature available in Xceed Zip for .NET v2.3 or higher";
                    break;

                case FeatureID.WinZipAes:
                    if( !Licenser.AllowWinZipAes )
                        featureMessage = "AES encryption feature available in Xceed Zip for .NET v3.1 or higher.";
                    break;

                default:
                    return;
            }

            // CreateLicense always appends, so the last entry is the newest license, and its
            // version and product fill in both the notice and the exception text.
            if( featureMessage != null ) {
                ZipLicense zipLicense = LicenseList[ LicenseList.Count - 1 ] as ZipLicense;
                zipLicense.DisplayFeatureRequireUpgrade( zipLicense.VersionMajor, zipLicense.VersionMinor,
                    zipLicense.Product, featureMessage );

                // With a v2.1 key and FeatureID.Zip64, the text reads "You are using a v2.1
                // registered license key but are accessing the Zip64 format feature available in
                // Xceed Zip for .NET v2.3 or higher."
                ExceptionHelper.ThrowLicenseException( null, null, "You are using a v" + zipLicense.VersionMajor + "." + zipLicense.VersionMinor +
                    " registered license key but are accessing the " + featureMessage + "." );
            }
        }

        /// <summary>
        /// True only when every license is a trial, so one non-trial license makes it false; an
        /// empty list yields true.
        /// </summary>
        internal static bool IsTrial {
            get {
                foreach( ZipLicense license in LicenseList ) {
                    if( !license.IsTrial )
                        return false;
                }

                return true;
            }
        }

        /// <summary>
        /// For the Zip products the threshold is version 2.3: 2.2 fails, while 2.3 and 3.0 pass.
        /// The FTP product needs major version 3 or higher, and other products are ignored. The
        /// loop does not stop early, but once the flag is true it stays true.
        /// </summary>
        internal static bool AllowZip64 {
            get {
                bool allowZip64 = false;
                foreach( ZipLicense license in LicenseList ) {
                    switch( license.Product ) {
                        case Product.XceedZipNET:
                        case Product.XceedZipNETCF:
                            if( ( license.VersionMajor > 2 )
                              || ( ( license.VersionMajor == 2 ) && ( license.VersionMinor >= 3 ) ) ) {
                                allowZip64 = true;
                            }
                            break;
                        case Product.XceedFtpNET:
                            if( license.VersionMajor >= 3 )
                                allowZip64 = true;
                            break;
                    }
                }

                return allowZip64;
            }
        }

        /// <summary>
        /// Same pattern as AllowZip64 with a 2.3 threshold lowered to 2.2: a 2.2 Zip key passes,
        /// while 2.1 fails.
        /// </summary>
        internal static bool AllowExtraHeaders {
            get {
                bool allowExtraHeaders = false;
                foreach( ZipLicense license in LicenseList ) {
                    switch( license.Product ) {
                        case Product.XceedZipNET:
                        case Product.XceedZipNETCF:
                            if( ( license.VersionMajor > 2 )
                              || ( ( license.VersionMajor == 2 ) && ( license.VersionMinor >= 2 ) ) ) {
                                allowExtraHeaders = true;
                            }
                            break;
                        case Product.XceedFtpNET:
                            if( license.VersionMajor >= 3 )
                                allowExtraHeaders = true;
                            break;
                    }
                }

                return allowExtraHeaders;
            }
        }

        /// <summary>
        /// Only the major version counts here: any Zip key of major version 2 or higher passes, and
        /// an FTP key needs major version 3.
        /// </summary>
        internal static bool AllowSFX {
            get {
                bool allowSFX = false;

                foreach( ZipLicense license in LicenseList ) {
                    switch( license.Product ) {
                        case Product.XceedZipNET:
                        case Product.XceedZipNETCF:
                            if( license.VersionMajor >= 2 )
                                allowSFX = true;
                            break;
                        case Product.XceedFtpNET:
                            if( license.VersionMajor >= 3 )
                                allowSFX = true;
                            break;
                    }
                }

                return allowSFX;
            }
        }

        /// <summary>
        /// Uses the same version rules as AllowSFX.
        /// </summary>
        internal static bool AllowSpanning {
            get {
                bool allowSpanning = false;

                foreach( ZipLicense license in LicenseList ) {
                    switch( license.Product ) {
                        case Product.XceedZipNET:
                        case Product.XceedZipNETCF:
                            if( license.VersionMajor >= 2 )
                                allowSpanning = true;
                            break;
                        case Product.XceedFtpNET:
                            if( license.VersionMajor >= 3 )
                                allowSpanning = true;
                            break;
                    }
                }

                return allowSpanning;
            }
        }

        /// <summary>
        /// Uses the same version rules as AllowSFX and AllowSpanning.
        /// </summary>
        internal static bool AllowDeflate64 {
            get {
                bool allowDeflate64 = false;

                foreach( ZipLicense license in LicenseList ) {
                    switch( license.Product ) {
                        case Product.XceedZipNET:
                        case Product.XceedZipNETCF:
                            if( license.VersionMajor >= 2 )
                                allowDeflate64 = true;
                            break;
                        case Product.XceedFtpNET:
                            if( license.VersionMajor >= 3 )
                                allowDeflate64 = true;
                            break;
                    }
                }

                return allowDeflate64;
            }
        }

        /// <summary>
        /// All three products share one threshold of 3.1: 3.0 fails, while 3.1 and 4.0 pass.
        /// </summary>
        internal static bool AllowWinZipAes {
            get {
                bool allowWinZipAes = false;
                foreach( ZipLicense license in LicenseList ) {
                    switch( license.Product ) {
                        case Product.XceedZipNET:
                        case Product.XceedZipNETCF:
                        case Product.XceedFtpNET:
                            if( ( license.VersionMajor > 3 )
                              || ( ( license.VersionMajor == 3 ) && ( license.VersionMinor >= 1 ) ) ) {
                                allowWinZipAes = true;
                            }
                            break;
                    }
                }

                return allowWinZipAes;
            }
        }

        /// <summary>
        /// Shared static store of every license created so far. Entries are appended in creation
        /// order, and writes in CreateLicense lock SyncRoot.
        /// </summary>
        private static System.Collections.ArrayList LicenseList = new System.Collections.ArrayList();

        private static void CreateLicense( string licenseKey ) {
            // Builds the license from the key, passing the Licenser type as context.
            ZipLicense license = ZipLicense.CreateLicense( licenseKey, typeof( Licenser ) );

            // free the previous licence of the same type (so we can upgrade)
            lock( LicenseList.SyncRoot ) {
                // At most one entry matches, and the break right after Remove keeps the enumerator
                // from advancing over a list that was just modified.
                foreach( ZipLicense myLicense in LicenseList ) {
                    if( myLicense.Product == license.Product &&
                        myLicense.VersionMajor == license.VersionMajor &&
                        myLicense.VersionMinor == license.VersionMinor ) {
                        LicenseList.Remove( myLicense );
                        break;
                    }
                }

                // The new license goes at the end. Keys for 2.3 and then 3.1 give [2.3, 3.1], and
                // setting 2.3 again gives [3.1, 2.3], which is the order VerifyLicense relies on
                // when it reads the last entry.
                LicenseList.Add( license );
            }
        }

        /// <summary>
        /// Written only by the LicenseKey setter, and only after CreateLicense has returned.
        /// </summary>
        static private string _licenseKey = string.Empty;
	}
}
