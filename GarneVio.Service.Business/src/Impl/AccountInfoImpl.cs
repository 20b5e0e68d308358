/*
 * Holds a serializable account record that implements IAccountInfo. It is filled either property
 * by property or in one step from the web service's AccountInfo object. The mapping constructor
 * copies the service fields onto the matching properties, and the remaining properties start at
 * their type defaults for other code to set. Its one method passes the whole object to
 * AccountValidator.IsAccountAllowedUnderCurrentWindowds for the decision.
 */
using System;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Entities;
using GarneVio.Business.Common;

namespace GarneVio.Service.Business.Impl
{
    [Serializable]
    public class AccountInfoImpl : IAccountInfo
    {
        /// <summary>
        /// Leaves every property at its default (zero, false, null or DateTime.MinValue), so the
        /// object can be built up through the setters.
        /// </summary>
        public AccountInfoImpl()
        { }

        /// <summary>
        /// Copies one service field onto each matching property, and a null accountInfo throws
        /// NullReferenceException at the first read. FilesLocation, MountUserName, MountPassWord,
        /// OwnerName, CertificateKeyIsStored and ObjCertificateKey are not touched here and keep
        /// their defaults.
        /// </summary>
        public AccountInfoImpl(AccountInfo accountInfo)
        {
            AccountInfoID = accountInfo.accountInfoID;
            UserInfoID = accountInfo.userInfoID;
            Status = accountInfo.status;
            Active = accountInfo.active;
            UsedSize = accountInfo.usedSize;
            MaxSize = accountInfo.maxSize;
            AccountTypeName = accountInfo.accountTypeName;
            AccountType = accountInfo.accountType;
            TrialUser = accountInfo.trialUser;
            OwnerID = accountInfo.ownerID;
            ChangedBy = accountInfo.changedBy;
            // The int property takes the source's certificate-key field, which has a different
            // name on the service side.
            HasCertificateKey = accountInfo.hasDigiNotarKey;
            MaxVersions = accountInfo.maxVersions;
            StartDate = accountInfo.startDate;
            EndDate = accountInfo.endDate;
            HasEncryptionKey = accountInfo.hasEncryptionKey;
            FreeAccount = accountInfo.freeAccount;
            UserProfile = accountInfo.userProfile;
            MaxBandWidthUsage = accountInfo.maxBandWidthUsage;
            Period = accountInfo.period;
            IsRestoreActive = accountInfo.restoreActive;
            BlockSizeBytes = accountInfo.BlockSizeBytes;
        }

        #region IAccountInfo Members

        public int AccountInfoID { get; set; }

        public int UserInfoID { get; set; }

        public int Status { get; set; }

        public bool Active { get; set; }

        public long UsedSize { get; set; }

        public int MaxSize { get; set; }

        public string AccountTypeName { get; set; }

        public int AccountType { get; set; }

        public bool TrialUser { get; set; }

        public int OwnerID { get; set; }

        public string FilesLocation { get; set; }

        public string MountUserName { get; set; }

        public string MountPassWord { get; set; }

        public string ChangedBy { get; set; }

        public string OwnerName { get; set; }

        public int HasCertificateKey { get; set; }

        public bool CertificateKeyIsStored { get; set; }

        public int MaxVersions { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public Key ObjCertificateKey { get; set; }

        public bool HasEncryptionKey { get; set; }

        public bool FreeAccount { get; set; }

        public UserProfileTypes UserProfile { get; set; }

        public int MaxBandWidthUsage { get; set; }

        public int Period { get; set; }

        public bool IsRestoreActive { get; set; }

        public int BlockSizeBytes { get; set; }

        /// <summary>
        /// Hands this whole instance to the validator, so the answer depends on whatever the
        /// properties hold at call time, including values changed after construction.
        /// </summary>
        public bool IsValidateUnderCurrentWindowds()
        {
            return AccountValidator.IsAccountAllowedUnderCurrentWindowds(this);
        }

        #endregion IAccountInfo Members
    }
}
