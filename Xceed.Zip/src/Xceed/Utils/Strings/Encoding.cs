/*
 * Returns the system's OEM text encoding, found once from the code page in the registry, falling
 * back first to a fixed code page and then to Encoding.Default, and cached in static fields for
 * later calls.
 */
using System.Text;

namespace Xceed.Utils.Strings
{
    internal class Encoding
    {
        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public static System.Text.Encoding OEMEncoding
        {
            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
            get
            {
                if( m_codePageSet == false )
                {
                    int codePage = 437;  // Default OEM code page

                    // Open the Codepages key and get the default OEM code page.
                    try
                    {
                        using( Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( @"SYSTEM\CurrentControlSet\Control\Nls\CodePage" ) )
                        {
                            // A missing key or value, a failed cast or parse, or denied access all
                            // land in the empty catch, which keeps codePage at its default.
                            codePage = int.Parse( ( string )key.GetValue( "OEMCP" ) );
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        m_oemEncoding = System.Text.Encoding.GetEncoding( codePage );
                    }
                    catch
                    {
                        // If the code page is not supported, just resort to the default system encoding.
                        m_oemEncoding = System.Text.Encoding.Default;
                    }

                    // Set even after a fallback, so a failed lookup is not retried on later calls.
                    m_codePageSet = true;
                }

                return m_oemEncoding;
            }
        }

        /// <summary>
        /// Holds Encoding.Default until the getter first runs and replaces it.
        /// </summary>
        private static System.Text.Encoding m_oemEncoding = System.Text.Encoding.Default;
        private static bool m_codePageSet = false;
    }
}
