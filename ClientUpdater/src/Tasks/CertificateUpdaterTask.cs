/*
 * Refreshes the certificates the client relies on in the local machine stores. Execute first
 * removes listed certificates from the Personal store. It then imports the embedded agent
 * certificate chain into Personal and the embedded CA data into Trusted Root. Because &= on bool
 * does not short-circuit, the second import runs even if the first fails. Either import failing
 * makes Execute throw, while removal failures are only reported.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace ClientUpdater.Tasks
{
    public class CertificateUpdaterTask : ITask
    {

        private const string BackupAgentCertificateThumbprint =
            "a9175115b81152d0ea3f4e6b66f52c5c1b07d671";

        public void Execute()
        {
            // Remove problematic Certificates first.
            RemoveBlacklistedCertificates();

            // Install latest certificates
            bool imported = ImportCertificateChain(
                Resources.BackupAgentPublicCertificate,
                StoreLocation.LocalMachine, StoreName.My);

            // Install GarneVio Root CA
            imported &= ImportCertificateChain(
                Resources.GarneVioCA,
                StoreLocation.LocalMachine, StoreName.Root);                        

            if (!imported)
                throw new ApplicationException("Failed to import certificate chain");
        }

        /// <summary>
        /// Adds each certificate of the collection that the store does not already hold, so
        /// repeated runs add no duplicates. A parsing error from Import happens before the try and
        /// propagates; store errors are reported and return false.
        /// </summary>
        private bool ImportCertificateChain(byte[] certificateRawData, StoreLocation storeLocation, StoreName storeName)
        {            
            X509Certificate2Collection collection = new X509Certificate2Collection();
            collection.Import(certificateRawData);

            X509Store store = new X509Store(storeName, storeLocation);
            try
            {
                store.Open(OpenFlags.ReadWrite);
                foreach (X509Certificate2 cert in collection)
                {
                    if (!store.Certificates.Contains(cert))
                        store.Add(cert);
                }
                return true;
            }
            catch (Exception ex)
            {
                Report.WriteLine("Failed to import certificate chain:");
                Report.WriteLine(ex.Message);
                return false;
            }
            finally
            {
                store.Close();
            }
        }

        private void RemoveBlacklistedCertificates()
        {
            X509Store store = new X509Store(StoreName.My,
                StoreLocation.LocalMachine);

            try
            {
                store.Open(OpenFlags.ReadWrite);

                X509Certificate2Collection certCollectionToDelete =
                    store.Certificates.Find(X509FindType.FindByThumbprint,
                    "bee97f223b78a370d5a92767e4767f21daeef0e7", false);

                // With validOnly set to false, expired or untrusted matches are found too.
                // Certificates matching the first thumbprint are all removed, while those with the
                // agent thumbprint are filtered below, so a copy without a private key stays.
                X509Certificate2Collection certsWithPrivateKeyToDelete =
                    store.Certificates.Find(X509FindType.FindByThumbprint,
                    BackupAgentCertificateThumbprint, false);

                foreach (X509Certificate2 certificate in certsWithPrivateKeyToDelete)
                {
                    // Remove only the ones with Private Key.
                    if (certificate.PrivateKey != null)
                        certCollectionToDelete.Add(certificate);
                }

                store.RemoveRange(certCollectionToDelete);

                // The count covers both thumbprints together.
                Report.WriteLine("Removed {0} certificates.", certCollectionToDelete.Count);
            }
            catch (Exception ex)
            {
                Report.WriteLine("Failed to remove certificate: {0}", ex.Message);
            }
            finally
            {
                store.Close();
            }
        }
    }
}
