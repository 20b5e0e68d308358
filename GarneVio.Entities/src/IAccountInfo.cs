/*
 * Contract for an account's data: identity, owner, status, quota and usage, certificate and
 * encryption key flags, file location with mount credentials, dates, limits, block size and
 * profile. Key and UserProfileTypes come from the web service reference.
 */
using System;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Entities
{
    public interface IAccountInfo
    {
        int AccountInfoID { get; set; }
        int UserInfoID { get; set; }
        int Status { get; set; }
        bool Active { get; set; }
        long UsedSize { get; set; }
        int MaxSize { get; set; }
        string AccountTypeName { get; set; }
        int AccountType { get; set; }
        bool TrialUser { get; set; }
        int OwnerID { get; set; }
        string FilesLocation { get; set; }
        string MountUserName { get; set; }
        string MountPassWord { get; set; }
        string ChangedBy { get; set; }
        string OwnerName { get; set; }
        int HasCertificateKey { get; set; }
        bool CertificateKeyIsStored { get; set; }
        int MaxVersions { get; set; }
        DateTime StartDate { get; set; }
        DateTime EndDate { get; set; }
        /// <summary>
        /// Holds the certificate key itself, beside the HasCertificateKey and
        /// CertificateKeyIsStored flags above.
        /// </summary>
        Key ObjCertificateKey { get; set; }
        bool HasEncryptionKey { get; set; }
        bool FreeAccount { get; set; }
        UserProfileTypes UserProfile { get; set; }
        int MaxBandWidthUsage { get; set; }
        int Period { get; set; }
        bool IsRestoreActive { get; set; }
        int BlockSizeBytes { get; set; }
        /// <summary>
        /// The one method; what it checks is left to implementers.
        /// </summary>
        bool IsValidateUnderCurrentWindowds();
    }
}
