/*
 * Keeps ArrayLists of pre and post scripts and stores them in the file at
 * FilePathProvider.RestoreScriptsFilePath through ResourcesSerializer. Load starts from an empty
 * instance and keeps it if deserialization throws, so a missing or unreadable file does not reach
 * the caller. Save passes any serializer failure on to its caller.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using GarneVio.Business.Framework;
using GarneVio.Client.Shared.IO;

namespace GarneVio.Business.Scripts
{
    [Serializable]
    public class ShellScripts
    {
        public ArrayList PreScripts { get; set; }

        public ArrayList PostScripts { get; set; }

        public ShellScripts()
        {
            // Both lists start empty rather than null, so a new instance can be enumerated at
            // once.
            PreScripts = new ArrayList();
            PostScripts = new ArrayList();
        }

        /// <summary>
        /// Load Shell Scripts from external file
        /// </summary>
        /// <returns></returns>
        public static ShellScripts Load()
        {
            ShellScripts shellScripts = new ShellScripts();
            // Any exception from deserialization is swallowed here, which leaves the empty default
            // instance in place.
            try
            {
                shellScripts =
                    (ShellScripts)
                    ResourcesSerializer.DeserializeObject(typeof (ShellScripts),
                                                                      FilePathProvider.RestoreScriptsFilePath);
            }
            catch (Exception)
            {
            }
            return shellScripts;
        }

        /// <summary>
        /// Saves Shell Scripts in external file
        /// </summary>
        /// <param name="scripts"></param>
        public static void Save(ShellScripts scripts)
        {
            try
            {
                ResourcesSerializer.SerializeObject(scripts, FilePathProvider.RestoreScriptsFilePath);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
