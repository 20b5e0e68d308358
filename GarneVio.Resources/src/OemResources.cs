/*
 * Exposes branding values (company name, product name, web server URL, update URL and application
 * icon) by reading fixed keys from the shared ResourceManager.Instance on each property read, with
 * no caching here. Missing string keys yield an empty string, and a missing icon yields null. The
 * two default properties return ResourceManager constants and read no resource. The first access
 * to ResourceManager builds its instance, so an authentication failure there appears as a
 * TypeInitializationException.
 */
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Security;

using GarneVio.Resources.Interfaces;

namespace GarneVio.Resources
{
    /// <summary>
    /// This is a class for handling the OEM specific resources.
    /// </summary>
    public sealed class OemResources
    {
        #region Public Static Fields

        /// <summary>
        /// The class holds no state of its own, so any instance reads the same values.
        /// </summary>
        public static OemResources Instance = new OemResources();

        #endregion Public Static Fields

        #region Internal Constants

        /// <summary>
        /// These keys must match entry names in the loaded Resources.resources set; a mismatch
        /// yields an empty string rather than an error.
        /// </summary>
        internal const string CompanyNameKey = "Oem.CompanyName";
        internal const string ProductNameKey = "Oem.ProductName";
        internal const string WebServerUrlKey = "Oem.WebServerUrl";
        internal const string UpdateUrlKey = "Oem.UpdateUrl";
        internal const string ApplicationIconKey = "Oem.ApplicationIcon";

        #endregion Internal Constants

        #region Public Properties

        public string CompanyName
        {
            get
            {
                return ResourceManager.Instance.GetResourceString(CompanyNameKey);
            }
        }

        public string ProductName
        {
            get
            {
                return ResourceManager.Instance.GetResourceString(ProductNameKey);
            }
        }

        public string WebServerUrl
        {
            get
            {
                return ResourceManager.Instance.GetResourceString(WebServerUrlKey);
            }
        }

        public string UpdateUrl
        {
            get
            {
                return ResourceManager.Instance.GetResourceString(UpdateUrlKey);
            }
        }

        /// <summary>
        /// A resource stored under this key that is not an Icon throws InvalidCastException.
        /// </summary>
        public Icon ApplicationIcon
        {
            get
            {
                return ResourceManager.Instance.GetResourceIcon(ApplicationIconKey);
            }
        }

        public string DefaultCompany
        {
            get
            {
                return ResourceManager.DefaultCompany;
            }
        }

        public string DefaultProductName
        {
            get
            {
                return ResourceManager.DefaultProductName;
            }
        }

        #endregion Public Properties
    }
}
