/*
 * Observer used while restoring every version of a file. On each 'restored-file-console' message
 * it passes the restored path and the current version number to the callback, then prints the path
 * the callback returns.
 */
using System;
using GarneVio.Interfaces;

namespace GarneVio.ConsoleHelper.Commands.Restore
{
    public class RestoreVersionMessageObserver : IObserver
    {
        #region Properties

        /// <summary>
        /// Write-only; RestoreCommand sets it before each version's task, together with
        /// CurrentFileVersion.
        /// </summary>
        public FileVersionRestoredEvent RestoredEvent 
        {
            set { restoredEvent = value; }
        }

        public int CurrentFileVersion
        {
            set { currentFileVersion = value; }
        }
        
        #endregion

        #region IObserver Members

        /// <summary>
        /// Other modes are ignored; a matching message with no callback set throws.
        /// </summary>
        public void Update(ISubject subject, string mode, object data)
        {
            if (mode == "restored-file-console")
            {
                if(restoredEvent != null)
                {
                    string restoredFile = data as string;
                    string versionFile = restoredEvent(restoredFile, currentFileVersion);
                    Console.WriteLine(versionFile);
                }   
                else
                {
                    throw new Exception("Cant restore file");
                }
            }
        }

        #endregion
        #region Private fields
        private FileVersionRestoredEvent restoredEvent;
        private int currentFileVersion;
        #endregion
    }
}
