/*
 * Loads strings, icons, images and image-list settings from a Resources.dll in the same folder as
 * this assembly. Before loading, it checks that the library's public key equals the key embedded
 * here as "GarneVio.Resources.public.snk" and that its strong-name signature verifies. The single
 * Instance is built the first time the type is used. The constructor throws SecurityException if
 * either check fails, and leaves resourceSet null unless the library holds exactly one manifest
 * resource named Resources.resources. Every lookup goes through FindResourceByKey, which returns
 * null for any failure, and the typed getters then cast or convert that result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Security;
using System.Runtime.InteropServices;

using GarneVio.Resources.Interfaces;

namespace GarneVio.Resources
{
    /// <summary>
    /// This is a class for accessing resources of the Resources.dll file.
    /// </summary>
    public sealed class ResourceManager
    {
        #region Public Static Fields

        /// <summary>
        /// This is the only public instance
        /// of this class created in the Resources library.
        /// Use this to access the AssemblyResource
        /// from anywhere.
        /// </summary>
        public static readonly ResourceManager Instance = new ResourceManager();

        #endregion Public Static Fields

        #region Internal Constants

        /// <summary>
        /// DefaultCompany and DefaultProductName are returned directly by OemResources.
        /// </summary>
        internal const string DefaultTitleValue = "OnlineBackupClient";
        internal const string DefaultCompany = "DalnoVan BV";
        internal const string DefaultProductName = "DalnoVan";
        internal const string ResourceLibraryName = "Resources.dll";

        #endregion Internal Constants

        #region Private Fields

        /// <summary>
        /// Stays null when the manifest check fails; lookups then return null instead of throwing.
        /// </summary>
        readonly ResourceSet resourceSet;
        readonly Assembly executingAssembly = Assembly.GetExecutingAssembly();

        /// <summary>
        /// With fForceVerification set to true, the signature is checked even if the machine is
        /// configured to skip verification for this assembly.
        /// </summary>
        [DllImport("mscoree.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool StrongNameSignatureVerificationEx(string wszFilePath, [MarshalAs(UnmanagedType.U1)] bool fForceVerification, [MarshalAs(UnmanagedType.U1)] ref bool pfWasVerified);

        // Verifies the strong-name signature where the runtime offers the check (mscoree.dll); Mono has none.
        private static bool IsSignatureValid(string path)
        {
            try
            {
                var wasVerified = false;
                return StrongNameSignatureVerificationEx(path, true, ref wasVerified);
            }
            catch (DllNotFoundException)
            {
                // When the native check cannot be loaded, only the public-key comparison in the
                // constructor applies.
                return true;
            }
        }

        #endregion Private Fields

        #region Constructors

        private ResourceManager()
        {
            // The resource library is looked for next to this assembly's file, not in the current
            // working directory.
            var resourceDirectory = new FileInfo(executingAssembly.Location)
                .DirectoryName;

            // The key resource must be embedded here; otherwise the stream is null and reading its
            // Length throws during construction.
            var resourceKeyStream = executingAssembly
                .GetManifestResourceStream("GarneVio.Resources.public.snk");

            var resourceKeyFile = new byte[resourceKeyStream.Length];
            resourceKeyStream.Read(resourceKeyFile, 0, (int)resourceKeyStream.Length);
            // Both keys are compared as Base64 text, which matches only when the bytes are
            // identical.
            var resourceKey = Convert.ToBase64String(resourceKeyFile);

            var resourceLibraryPath = Path.Combine(resourceDirectory, ResourceLibraryName);

            // GetAssemblyName reads the file's metadata without loading it, so both checks run
            // before any code from the library is loaded; a missing file throws here.
            var resourceLibraryAssemblyName = AssemblyName.GetAssemblyName(resourceLibraryPath);
            var resourceLibraryKey = resourceLibraryAssemblyName.GetPublicKey();
            var authenticationKey = Convert.ToBase64String(resourceLibraryKey);

            //make sure we are loading an authenticated resource library assembly
            if(!authenticationKey.Equals(resourceKey) || !IsSignatureValid(resourceLibraryPath))
                throw new SecurityException("Resources assembly cannot be authenticated.");

            // The library is loaded only after both checks pass.
            var resourceLibraryAssembly = Assembly.LoadFrom(resourceLibraryPath);
            IList<string> resourceLibraryAssemblyResourceNames = resourceLibraryAssembly.GetManifestResourceNames();

            //see if the proper count and name of the manifest resources are being used
            if (resourceLibraryAssemblyResourceNames.Count == 1
                && resourceLibraryAssemblyResourceNames[0].Equals("Resources.resources", StringComparison.OrdinalIgnoreCase))
            {
                //instantiate the class members
                var resourcesAssemblyManifestStream = resourceLibraryAssembly
                    .GetManifestResourceStream(resourceLibraryAssemblyResourceNames[0]);

                // GetManifestResourceStream can return null, and then resourceSet stays null.
                if(resourcesAssemblyManifestStream != null)
                    resourceSet = new ResourceSet(resourcesAssemblyManifestStream);
            }
        }
        
        #endregion Constructors

        #region Internal Methods

        internal object FindResourceByKey(string key)
        {
            try
            {
                // The bare catch also covers a null resourceSet (NullReferenceException); a key
                // that is absent from the set already gives null from GetObject.
                return resourceSet.GetObject(key);
            }
            catch
            {
                return null;
            }
        }

        internal object GetResource(string key)
        {
            return FindResourceByKey(key);
        }

        /// <summary>
        /// The cache key is resourceName, but the lookup uses logoFilename. The lock on the shared
        /// dictionary lets concurrent callers add an entry only once, and a null result is cached
        /// as well.
        /// </summary>
        internal Image GetResourceImage(string resourceName, string logoFilename, IDictionary<string, Image> images)
        {
            Image image;

            lock (images)
            {
                if (!images.ContainsKey(resourceName))
                {
                    image = (Image)GetResource(logoFilename);
                    images.Add(resourceName, image);
                }
                else
                {
                    image = images[resourceName];
                }
            }

            return image;
        }

        internal Icon GetResourceIcon(string iconName)
        {
            return (Icon)GetResource(iconName);
        }

        internal Icon GetResourceIcon(string iconName, IDictionary<string, Icon> icons)
        {
            Icon icon;

            // Unlike the image overload, this one takes no lock, so concurrent callers sharing one
            // dictionary can both miss and the second Add will throw.
            if (!icons.ContainsKey(iconName))
            {
                icon = (Icon)GetResource(iconName);
                icons.Add(iconName, icon);
            }
            else
            {
                icon = icons[iconName];
            }

            return icon;
        }

        internal string GetResourceString(string resourceName)
        {
            // Gives the same result as GetResourceStringOrEmpty: an empty string when the key is
            // missing, otherwise ToString of the object.
            var result = string.Empty;
            var resource = GetResource(resourceName);

            if (resource != null)
                result = resource.ToString();

            return result;
        }

        internal string GetResourceStringOrEmpty(string resourceName)
        {
            var resourceString = GetResource(resourceName);

            if (resourceString == null)
                return string.Empty;

            return resourceString.ToString();
        }

        internal void SetImageListProperties(string key, ImageList imageList)
        {
            // For key "Toolbar" this reads "Toolbar_SizeWidth", "Toolbar_SizeHeight",
            // "Toolbar_ColorDepth" and "Toolbar_TransparentColor". Each must exist with the cast
            // type, because unboxing a null result throws NullReferenceException.
            var width = (int)GetResource(key + "_SizeWidth");
            var height = (int)GetResource(key + "_SizeHeight");

            imageList.ImageSize = new Size(width, height);

            var colorDepth = (ColorDepth)GetResource(key + "_ColorDepth");

            imageList.ColorDepth = colorDepth;

            var transparentColor = (int)GetResource(key + "_TransparentColor");

            // The stored int is taken as a packed 32-bit ARGB value.
            imageList.TransparentColor = Color.FromArgb(transparentColor);
        }

        #endregion Internal Methods
    }
}
