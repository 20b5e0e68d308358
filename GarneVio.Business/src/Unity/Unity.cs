/*
 * Application-wide Unity dependency container. The private constructor maps the progress
 * calculator and file system helper interfaces to their implementations, and Container exposes the
 * configured container so callers can resolve them.
 */
using GarneVio.Business.Helpers;
using GarneVio.Business.Helpers.Implementation;
using GarneVio.Client.Shared.IO;
using GarneVio.KnownObjects.Framework;
using Microsoft.Practices.Unity;

namespace GarneVio.Business.Unity
{
    public class Unity : Singleton<Unity>
    {
        protected readonly IUnityContainer UnityContainer = new UnityContainer();

        #region Constructors

        private Unity()
        {
            // Registering in the constructor means the mappings are in place before Container can
            // be read. Without a lifetime manager, Unity builds a new instance on each resolve.
            UnityContainer.RegisterType<IProgressCalcucator, ProgressCalcucator>();
            UnityContainer.RegisterType<IFileSystemHelper, FileSystemHelper>();
        }

        #endregion

        public IUnityContainer Container
        {
            get { return UnityContainer; }
        }
    }
}
