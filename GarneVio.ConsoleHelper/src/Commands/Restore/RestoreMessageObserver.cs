/*
 * Console observer for restore notifications: writes the data of each 'restored-file-console'
 * message and ignores every other mode.
 */
using System;
using GarneVio.Interfaces;


namespace GarneVio.ConsoleHelper.Commands.Restore
{
    public class RestoreMessageObserver : IObserver
    {
        #region IObserver Members

        public void Update(ISubject subject, string mode, object data)
        {
            if(mode == "restored-file-console")
            {
                Console.WriteLine(data);
            }
        }

        #endregion
    }
}
