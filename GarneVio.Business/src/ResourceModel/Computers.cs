/*
 * Keeps the list of computers known to the service. Refresh rebuilds it from the service's name
 * list, sorted by name, and can also count the bytes sent and received for the call.
 * ComputerComparer supplies the sort order.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects;
using GarneVio.Resources;
using GarneVio.KnownObjects.Framework;
using GarneVio.Entities.Settings;
using GarneVio.Service.Communication;


namespace GarneVio.Business.ResourceModel
{
    [Serializable]
    public class Computers : Resources
	{
        public new Computer this[int index]
        {
            get
            {
                return (Computer)base[index];
            }
        }

        public new Computer this[string name]
        {
            get
            {
                return (Computer)base[name];
            }
        }

        public override void Refresh(bool getByteInformation, Backuper.BackupRestoreMemento information)
        {
            try
            {
                // The list is emptied before the call, so a failed call leaves it empty or partly
                // filled, and the error is rethrown wrapped.
                Clear(false);
                string[] computers;

                // information is used only in this branch, so it may be null when
                // getByteInformation is false.
                if (getByteInformation)
                {
                    information.AdjustBandwidth();
                    long byteSend;
                    computers = ((IGarneVioService)CommunicationService.Service).GetComputerNamesWithByteInformation(out byteSend);
                    information.Bandwidth_ByteSend += byteSend;
                    information.Bandwidth_ByteReceived += CommunicationService.Service.GetResponseLength("GetComputerNamesWithByteInformation");
                }
                else
                {
                    computers = ((IGarneVioService)CommunicationService.Service).GetComputerNames();
                }
                // string.CompareTo is culture-sensitive, so the order follows the current culture.
                Array.Sort(computers, new ComputerComparer());

                foreach (string computerName in computers)
                {
                    Add(computerName);
                }
            }
            catch (Exception toCatch) // Merge for disconnected or inaccessible webservice
            {
                throw new ServerFolderException(ResourceStrings.GetString("COMPUTER_LIST_FAILED"), toCatch);
            }
        }

        public void Add(Computer computer)
        {
            base.Add(computer);
        }

        /// <summary>
        /// Adds without checking for an existing name, so any duplicate names from the service are
        /// kept.
        /// </summary>
        public Computer Add(string name)
        {
            Computer computer = new Computer(name);
            Add(computer);
            return computer;
        }

        public Computers()
        { }
    }

    public class ComputerComparer : IComparer
    {
        int IComparer.Compare(Object x, Object y)
        {
            // Both arguments must be strings, or the cast throws InvalidCastException.
            return ((string)x).CompareTo((string)y);
        }
    }
}
