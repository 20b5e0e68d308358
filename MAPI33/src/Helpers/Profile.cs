/*
 * Declares profile option flags, a section/key/value record type and a holder for RPC over HTTP
 * settings. GetMapiSvcInfPaths hands its out array straight through from the nested record type's
 * static method of the same name.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

using Microsoft.Win32;

using MAPI33;
using MAPI33.MapiTypes;
using MAPI33.MapiStructures;
using MAPI33.NamedProps.Exchange;

using __MAPI33__INTERNALS__;





#pragma warning disable 1591


namespace MAPI33.Helpers
{
    public abstract partial class Profile
    {
        /// <summary>
        /// Bit flags combined with |, where AddPrivateAndPublicStore | AddPersonalStore gives 0x3.
        /// </summary>
        [FlagsAttribute()]
        public enum FLAGS : uint
        {
            UseCachedExchangeMode           = 0x00008000,
            UseAdminPrivilege               = 0x00002000,
            /// <summary>
            /// Evaluates to 0x7001. That value includes the UseDn bit 0x1000, UseAdminPrivilege
            /// 0x2000 and AddPrivateAndPublicStore 0x1, plus bit 0x4000, which no member here
            /// names.
            /// </summary>
            AsMicrosoftSystemAttendant      = 0x00001000 | 0x00006001,
            UseDn                           = 0x00001000,
            AddUnicodePersonalStore         = 0x00000008,
            AddOutlookAdderssBook           = 0x00000004,
            AddPersonalStore                = 0x00000002,
            AddPrivateAndPublicStore        = 0x00000001
        }

        private partial class MAPISVCINF
        {
            public string Section;
            public string Key;
            public string Value;

            /// <summary>
            /// Stores the three strings exactly as passed, including null.
            /// </summary>
            public MAPISVCINF (string section, string key, string value)
            {
                this.Section = section;
                this.Key = key;
                this.Value = value;
            }
        }
        
        /// <summary>
        /// Whatever the nested method assigns to Paths is what the caller receives.
        /// </summary>
        public static void GetMapiSvcInfPaths (out string[] Paths)
        {
            Profile.MAPISVCINF.GetMapiSvcInfPaths(out Paths);
        }
        

        /// <summary>
        /// A plain serializable holder with only public fields and no logic, so nothing here checks
        /// that the fields agree with each other.
        /// </summary>
        [SerializableAttribute()]
        public class RpcOnHttp
        {
            public bool UseRpcOnHttpMode;
            public bool UseSslOnly;
            public bool MutuallyAuthenticate;
            public bool HttpFirstOnFast;
            public bool HttpFirstOnSlow;
            public string ProxyServer;
            public string ProxyServerPrincipalName;
            public WellKnownValues.PR_ROH_PROXY_AUTH_SCHEME ProxyAuthenticationFlags;
        }
    }
}
