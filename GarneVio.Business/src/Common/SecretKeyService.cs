/*
 * Derives, escrows and verifies the user's encryption secret key. GenerateSecretKey turns a name
 * into a fixed-length character key with PasswordDeriveBytes, and GenerateSecretKeyBytes picks the
 * length from the encryption type. For escrow, StoreSecretKey sends the service an RSA encryption
 * of the key under a certificate's public key, together with a salted SHA1 hash of it. GetKeyData
 * builds the same hash bytes, and VerifySecretKey sends them for checking. The certificate is
 * looked up in the X509 stores on first use and cached in a static field for the rest of the
 * process.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using GarneVio.GarneVioWebService;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Entities;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects;
using GarneVio.Logging;
using GarneVio.Resources;
using GarneVio.Service.Communication;
using System.Security.Cryptography.X509Certificates;
using GarneVio.Client.Shared.SystemCore.Win32;

namespace GarneVio.Business.Common
{
    public static class SecretKeyService
    {
        private static X509Certificate2 certificate;
        internal static X509Certificate2 Certificate
        {
            // Lazy: a found certificate is cached, but a failed search caches nothing and throws
            // again each time the property is read.
            get { return certificate ?? (certificate = CreateCertificate()); }
        }

        /// <summary>
        /// Reads an error code embedded in a fault message as BAWS followed by two three-digit
        /// groups; for example, BAWS011904 gives eBase 11 and eSub 904. Both stay 0 unless exactly
        /// one such code appears.
        /// </summary>
        private static void ParseFaultException(FaultException exception, out int eBase, out int eSub)
        {
            eBase = 0;
            eSub = 0;
            Regex reStatus = new Regex("BAWS(?<base>[0-9]{3})(?<sub>[0-9]{3})");
            var match = reStatus.Matches(exception.Message);
            if (match.Count == 1)
            {
                if (match[0].Groups["base"] != null)
                    eBase = int.Parse(match[0].Groups["base"].ToString());
                if (match[0].Groups["sub"] != null)
                    eSub = int.Parse(match[0].Groups["sub"].ToString());
            }
        }

        /// <summary>
        /// GUI requirement
        /// </summary>
        public static string GenerateSecretKey(string name, int bytes)
        {
            var secretKey = string.Empty;
            if (!string.IsNullOrEmpty(name))
            {
                var salt = Encoding.ASCII.GetBytes("*&JHj_JHG");
                // Lowercasing makes the derived key ignore the name's case. The derivation uses
                // MD5 with 2 iterations and the fixed salt, so the same name always gives the same
                // bytes.
                PasswordDeriveBytes pdb = new PasswordDeriveBytes(name.ToLower(), salt, "MD5", 2);

                byte[] bSecretKey = pdb.GetBytes(bytes);

                byte[] wrapper;
                byte[] wrappers = new byte[2];
                wrapper = wrappers;

                foreach (byte b in bSecretKey)
                {
                    wrapper[0] = b;
                    // Each byte becomes the char with that code, because the zeroed second wrapper
                    // byte is the high byte on little-endian machines; for example, 0x41 gives
                    // 'A'. Zero bytes become '?', so the string has exactly one char per requested
                    // byte.
                    secretKey += (b > 0) ? BitConverter.ToChar(wrapper, 0) : '?';
                }
            }

            return secretKey;
        }

        /// <summary>
        /// GUI requirement
        /// </summary>
        public static byte[] GenerateSecretKeyBytes(this Account account, EncryptionTypeDefinition encryptionType)
        {
            // AES256 gets a 32-byte key and every other type gets 16. ASCII encoding turns any
            // char above 127 into '?', so the returned array is as long as the string.
            int bytes = encryptionType == EncryptionTypeDefinition.AES256 ? 32 : 16;
            string secretKey = GenerateSecretKey(account.SecretKey, bytes);
            return Encoding.ASCII.GetBytes(secretKey);
        }

        private static readonly byte[] CertificateHashStringBytes = new byte[]
        {
            169, 23, 81, 21, 184, 17, 82, 208, 234, 63, 78, 107, 102, 245, 44, 92, 27, 7, 214, 113 
        };

        public static bool HasCertificate()
        {
            return FindByHash(StoreLocation.CurrentUser) != null || FindByHash(StoreLocation.LocalMachine) != null;
        }

        /// <summary>
        /// The escrow certificate from the user's or the machine's personal store (the framework's X509 store).
        /// </summary>
        private static X509Certificate2 CreateCertificate()
        {
            // Search order is the current user's personal store by thumbprint, then the machine's,
            // then the friendly-name fallback. If none is found, SecretKeyException is thrown.
            var cert = FindByHash(StoreLocation.CurrentUser) ?? FindByHash(StoreLocation.LocalMachine) ?? GetCertByName();
            if (cert == null)
                throw new SecretKeyException(ResourceStrings.GetString("CERTIFICATE_ABSENT"));

            return cert;
        }

        private static X509Certificate2 FindByHash(StoreLocation location)
        {
            var store = new X509Store(StoreName.My, location);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                // The thumbprint search takes a hex string, so the byte table is formatted with
                // BitConverter and its dashes removed.
                var thumbprint = BitConverter.ToString(CertificateHashStringBytes).Replace("-", string.Empty);
                return store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false).OfType<X509Certificate2>().FirstOrDefault();
            }
            finally
            {
                store.Close();
            }
        }

        private static X509Certificate2 GetCertByName()
        {
            // The friendly-name fallback applies only on 64-bit Windows and only to the machine
            // store.
            if (!Win32Helper.IsWin64)
                return null;

            #region patch cert for 64x

            var machineStore = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            try
            {
                machineStore.Open(OpenFlags.ReadOnly);
                return machineStore.Certificates.OfType<X509Certificate2>().FirstOrDefault(cert => cert.FriendlyName == "DalnoVan BV");
            }
            finally
            {
                machineStore.Close();
            }

            #endregion
        }

        internal static byte[] CertificateHashKey(string key)
        {
            // Encrypts the ASCII key with the certificate's public key using PKCS#1 v1.5 padding.
            // The key must fit in the modulus size minus 11 bytes, or Encrypt throws.
            System.Security.Cryptography.RSAParameters RSAKeyInfo = Certificate.GetRSAPublicKey().ExportParameters(false);

            //Get an instance of RSACryptoServiceProvider.
            var RSA = new RSACryptoServiceProvider();

            //Pass the key information to the crypto service provider.
            RSA.ImportParameters(RSAKeyInfo);

            //Convert the text into an array of bytes using the ASCII encoding object.
            var Input = Encoding.ASCII.GetBytes(key);

            //Encrypt the array of ASCII bytes using the public key, and no OAEP padding
            //Place the new bytes in an array named, Output
            var Output = RSA.Encrypt(Input, false);

            return Output;
        }

        public static bool StoreSecretKeyReminder(string reminder, IGarneVioServiceClient localService)
        {
            try
            {
                var result = localService != null 
                    ? localService.SetEncryptionKey_Question(reminder)
                    : CommunicationService.Service.SetEncryptionKey_Question(reminder);
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static void StoreSecretKey(string secretKey)
        {
            StoreSecretKey(secretKey, CommunicationService.Service);
        }

        /// <summary>
        /// Обеспечение безопасного депонирования ключа.
        /// </summary>
        /// <remarks>
        /// Запись только в event viewer.
        /// </remarks>
        public static void StoreSecretKey(string secretKey, IGarneVioServiceClient service)
        {
            try
            {
                var salt = Encoding.ASCII.GetBytes("*&JHj_JHG");
                var hashData = SimpleHash.ComputeHash(secretKey, "SHA1", salt);
                var bHashData = Encoding.ASCII.GetBytes(hashData);

                // The service receives both the RSA-encrypted key and its salted hash; the hash is
                // built the same way as in GetKeyData.
                var digiNotarKey = new Key
                {
                    Data = CertificateHashKey(secretKey),
                    HashData = bHashData
                };

                bool depositResult;
                // The deposit call runs under a timeout override of 30000, which is disposed once
                // the call returns.
                using (service.TimeoutOverride(30000))
                {
                    depositResult = service.DepositDigiNotarKey(digiNotarKey);
                    if (depositResult)
                    {
                        EventLogWriter.WriteInformation(ResourceStrings.GetString("SECRET_KEY_STORE_SUCCEEDED"), LogAction.Backup, LogType.Undefined);
                    }
                }
                EventLogWriter.WriteInformation(ResourceStrings.GetString("SECRET_KEY_STORE_UNNECESSARY"), LogAction.Backup, LogType.Undefined);
            }
            catch (FaultException ex)
            {
                int ebase, ewsue;
                // Fault 11/904 means the key is already on file and returns quietly without
                // logging. Every other failure is logged here and never reaches the caller.
                ParseFaultException(ex, out ebase, out ewsue);

                // 11/904 - the key already exists
                if (ebase == 11 && ewsue == 904)
                    return;

                EventLogWriter.WriteError(ResourceStrings.GetString("SECRET_KEY_STORE_FAILED"), ex, LogAction.Backup, LogType.Undefined);
            }
            catch (Exception ex)
            {
                EventLogWriter.WriteError(ResourceStrings.GetString("SECRET_KEY_STORE_FAILED"), ex, LogAction.Backup, LogType.Undefined);
            }
        }

        public static DigiNotarKeyVerification VerifySecretKey(string secretKey, IGarneVioServiceClient webservice)
        {
            // Timeout is the result whenever the service call throws; the exception is logged, not
            // rethrown.
            var verified = DigiNotarKeyVerification.Timeout;
            try
            {
                verified = webservice.ManageDigiNotarKey(GetKeyData(secretKey));
            }
            catch (Exception ex)
            {
                EventLogWriter.WriteError(ResourceStrings.GetString("SECRET_KEY_VERIFICATION_FAILED"), ex, LogAction.Backup, LogType.Undefined);
            }

            return verified;
        }

        public static byte[] GetKeyData(string secretKey)
        {
            var salt = Encoding.ASCII.GetBytes("*&JHj_JHG");
            var hashData = SimpleHash.ComputeHash(secretKey, "SHA1", salt);
            return Encoding.ASCII.GetBytes(hashData);
        }
    }
}
