using System;

namespace MAPI33
{
    /// <summary>
    ///   Used by <see cref="MAPI.Initialize">MAPI.Initialize</see>.
    /// </summary>
    /// <remarks>
    ///   Original win32 structure is MAPIINIT_0.
    /// </remarks>
	[Serializable]
    public class MAPIINIT
    {
        /// <summary>Used by <see cref="VERSIONS.InitVersion">VERSIONS.InitVersion</see>. Must be set to <see cref="VERSIONS.InitVersion">VERSIONS.InitVersion</see>.</summary>
        public enum VERSIONS : uint { InitVersion = 0 }
        /// <summary>MAPI initialisation options.</summary>
        [System.Flags]
		public enum FLAGS : uint
        {
            MultithreadNotifications = 0x00000001u,
            ReservedForMapi = 0x40000000u,
            NTService = 0x00010000u,
            NoCoInit = 0x00000008u,
            UseMemoryMappedProfile = 0x00000004u,
            UseGivenProfile = 0x00000002u,
            Default = 0,
        }

        /// <summary>The version information. This value must be set to the literal value MAPI_INIT_VERSION, or 0.</summary>
        public VERSIONS Version;
        /// <summary>Identifies any applicable additional flags.</summary>
        public FLAGS Flag;
        /// <summary>Unmanaged. Reserved for MAPI use. Must be NULL.</summary>
        [NonSerialized()]
        public Microsoft.Win32.RegistryKey Profile;
    }
}
