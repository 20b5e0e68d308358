/*
 * Holds one lazily created, shared status object whose boolean flags are written through property
 * setters that call ProcessChanges. ProcessChanges stores a value only when it differs from the
 * current one, then hands an EventCode to the OnApplicationStatusChanged listener. CanBackup,
 * CanRestore and IsStatusOnline combine the flags on each read and are never stored. Connection
 * and SQL availability start true, so a new instance reads as online.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using GarneVio.Service.ManagementFramework.Notifications;

namespace GarneVio.Entities.Settings
{
    [Serializable]
    [DataContract]
    public class ApplicationStatus : IAppStatus
    {
        [DataMember]
        private static ApplicationStatus instance;

        [DataMember]
        private bool isAccountFull;

        [DataMember]
        private bool isBackuping;

        [DataMember]
        private bool isConnected = true;

        [DataMember]
        private bool isCredentialExpried;

        [DataMember]
        private bool isDeleting;

        [DataMember]
        private bool isRestoring;

        [DataMember]
        private bool isSqlWork = true;

        private ApplicationStatus()
        {
        }

        public static ApplicationStatus Instance
        {
            // The first read creates the object and every later read returns that same object.
            get { return instance ?? (instance = new ApplicationStatus()); }
        }

        public bool CanBackup
        {
            // For example, an online, idle client whose account is full gets false here while
            // CanRestore is still true.
            get { return CanPerformActions && !IsAccountFull; }
        }

        public bool CanRestore
        {
            get { return CanPerformActions; }
        }

        public bool IsAccountFull
        {
            get { return isAccountFull; }
            set { ProcessChanges(ref isAccountFull, value); }
        }

        public bool IsBackuping
        {
            get { return isBackuping; }
            set { ProcessChanges(ref isBackuping, value); }
        }

        public bool IsConnected
        {
            get { return isConnected; }
            // Connection is the only flag that reports a specific code; every other setter reports
            // EventCode.WrongEventCode.
            set { ProcessChanges(ref isConnected, value, EventCode.ConnectionLossWithServer); }
        }

        public bool IsCredentialExpried
        {
            get { return isCredentialExpried; }
            set { ProcessChanges(ref isCredentialExpried, value); }
        }

        public bool IsDeleting
        {
            get { return isDeleting; }
            set { ProcessChanges(ref isDeleting, value); }
        }

        public bool IsProcessingBackupOrRestore
        {
            get { return isBackuping || isRestoring; }
        }

        public bool IsRestoring
        {
            get { return isRestoring; }
            set { ProcessChanges(ref isRestoring, value); }
        }

        public bool IsSqlWork
        {
            get { return isSqlWork; }
            set { ProcessChanges(ref isSqlWork, value); }
        }

        public bool IsStatusOnline
        {
            get { return IsConnected && IsSqlWork; }
        }

        /// <summary>
        /// XmlIgnore keeps the listener delegate out of XML serialization.
        /// </summary>
        [XmlIgnore]
        public Action<EventCode> OnApplicationStatusChanged { get; set; }

        private bool CanPerformActions
        {
            // A running backup, restore or delete blocks both backup and restore, and so does a
            // lost connection or SQL being unavailable.
            get { return IsStatusOnline && !IsBackuping && !IsRestoring && !IsDeleting; }
        }

        public IAppStatus GetCurrentStatus()
        {
            return this;
        }

        public void RaiseApplicationStatusChanged()
        {
            RaiseApplicationStatusChanged(EventCode.WrongEventCode);
        }

        public void RaiseApplicationStatusChanged(EventCode eventCode)
        {
            // With no listener attached, raising an event does nothing.
            if (OnApplicationStatusChanged != null)
            {
                OnApplicationStatusChanged(eventCode);
            }
        }

        private void ProcessChanges(ref bool oldValue, bool newValue)
        {
            ProcessChanges(ref oldValue, newValue, EventCode.WrongEventCode);
        }

        private void ProcessChanges(ref bool oldValue, bool newValue, EventCode eventCode)
        {
            bool changes = oldValue != newValue;
            // Setting a flag to its current value raises no event.
            if (!changes) return;
            // The field is updated before the listener runs, so the listener reads the new state.
            oldValue = newValue;
            RaiseApplicationStatusChanged(eventCode);
        }
    }
}
