namespace MAPI33
{
    using System;

    /// <summary>
    ///   Static class that encapsulates the Native Mapi calls
    /// </summary>
    public abstract partial class MAPI
    {
        /// <summary>
        ///   LogonFlags bitmask
        /// </summary>
        [System.Flags]
		public enum FLAGS : uint
        {
            Unicode = 0x80000000u,
            SimpleExplicit = 0x00001012u,
            SimpleDefault = 0x00001009u,
            UseDefaultProfile = 0x00000040u,
            TimeoutShort = 0x00100000u,
            PasswordUI = 0x00020000u,
            NoMail = 0x00008000u,
            ServiceUIAlways = 0x00002000u,
            ForceDownload = 0x00001000u,
            ExplicitProfile = 0x00000010u,
            AllowOthers = 0x00000008u,
            NewSession = 0x00000002u,
            LogonUI = 0x00000001u,
            NTService = 0x00010000u,
            Extended = 0x00000020u,
            Default = 0
        }

		/// <summary>
		/// Value <c>TYPE</c> is the type of the MAPI object, for example
		/// Folder, MessageStore.
		/// 
		/// Implemented as <c>enum</c> with the following Values:
		/// <list type="table">
		/// <item>
		/// <term><c>FormInformation</c></term>
		/// <description>Only used internally by MAPI. Do not use.</description>
		/// </item>
		/// <item>
		/// <term><c>Session</c></term>
		/// <description>MAPI Session object.</description>
		/// </item>
		/// <item>
		/// <term><c>StatusObject</c></term>
		/// <description>MAPI Status object.</description>
		/// </item>
		/// <item>
		/// <term><c>ProfileSection</c></term>
		/// <description>MAPI Profile object.</description>
		/// </item>
		/// <item>
		/// <term><c>DistributionListRecipient</c></term>
		/// <description>MAPI Distribution List object.</description>
		/// </item>
		/// <item>
		/// <term><c>Attachment</c></term>
		/// <description>MAPI Attachment object.</description>
		/// </item>
		/// <item>
		/// <term><c>IndividualRecipient</c></term>
		/// <description>MAPI Recipient object.</description>
		/// </item>
		/// <item>
		/// <term><c>AddressBookContainer</c></term>
		/// <description>MAPI AddressBook Container object.</description>
		/// </item>
		/// <item>
		/// <term><c>Folder</c></term>
		/// <description>MAPI Folder object.</description>
		/// </item>
		/// <item>
		/// <term><c>AddressBook</c></term>
		/// <description>MAPI AddressBook object.</description>
		/// </item>
		/// <item>
		/// <term><c>MessageStore</c></term>
		/// <description>MAPI Message Store object.</description>
		/// </item>
		/// <item>
		/// <term><c>Message</c></term>
		/// <description>MAPI Message object.</description>
		/// </item>
		/// </list>
		/// </summary>
        public enum TYPE : uint 
        {
            FormInformation = 12,
            Session = 11,
            StatusObject = 10,
            ProfileSection = 9,
            DistributionListRecipient = 8,
            Attachment = 7,
            IndividualRecipient = 6,
            AddressBookContainer = 4,
            Folder = 3,
            AddressBook = 2,
            MessageStore = 1,
            Message = 5
        }

        /// <summary>
        ///   Must be called just before the process or thread
        ///   ends. Unloads MAPI32.DLL.  This function must be called
        ///   at least once for every successful call to <see
        ///   cref="Module1.MAPIInitialize"> MAPIInitialize </see>.
        /// </summary>
		public static void Uninitialize()
        {
            Module1.MAPIUninitialize();
        }
    }
}
