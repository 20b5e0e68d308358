/*
 * Stored account: Guid and WebReference as XML attributes, UserName as is, Password and SecretKey
 * marked for storage under the StorageKey security key.
 */
using System;
using GarneVio.Reflection.Serialization;
using GarneVio.Reflection.Serialization.Specific;

namespace GarneVio.Entities.Settings
{
    [Serializable]
    public class Account
    {
        /// <summary>
        /// Internal so other settings in this assembly, such as SqlServerSettings, can use the same
        /// key.
        /// </summary>
        internal const string StorageKey = "GarneVio.Account";

        [XmlMemberStorage(XmlStorageMode.Attribute)]
        public string Guid;
        [XmlMemberStorage(XmlStorageMode.Attribute)]
        public string WebReference;
        public string UserName;
        [MemberStorage(SecurityKey = Account.StorageKey)]
        public string Password;
        [MemberStorage(SecurityKey = Account.StorageKey)]
        public string SecretKey;

        /// <summary>
        /// An account shows as its user name.
        /// </summary>
        public override string ToString()
        {
            return UserName;
        }
    }
}
