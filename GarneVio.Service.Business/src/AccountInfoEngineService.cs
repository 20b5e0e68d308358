/*
 * Holds the current account as one shared instance and tells listeners whenever it is replaced.
 * Every assignment, whether through Account, through the AccountInfo setter that wraps service
 * data, or through SetAccountUsedSize, ends in the Account setter. That setter stores the value,
 * updates the application-wide full flag and then raises AccountChanged. Subscribe does nothing.
 */
using System;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Entities;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects.Framework;

namespace GarneVio.Service.Business
{
    /// <summary>
    /// Provides account info
    /// </summary>
    public class AccountInfoEngineService: Singleton<AccountInfoEngineService>
    {
        /// <summary>
        /// Null until first assigned; the Account getter returns it as stored.
        /// </summary>
        IAccountInfo accountInfo;

        /// <summary>
        /// Raised after each assignment, with the newly stored account, which may be null.
        /// </summary>
        public event Action<IAccountInfo> AccountChanged;

        /// <summary>
        /// Private, so the instance is reached only through the Singleton base.
        /// </summary>
        AccountInfoEngineService()
        {
            
        }

        /// <summary>
        /// Gets or sets account info
        /// </summary>
        public IAccountInfo Account
        {
            get
            {
                return accountInfo;
            }

            set
            {
                // Stored first so that SetAppStatuses and event handlers both see the new value.
                accountInfo = value;
                SetAppStatuses();
                FireAccountChanged(accountInfo);
            }
        }

        public GarneVio.GarneVioWebService.GarneVioServiceReference.AccountInfo AccountInfo
        {
            set
            {
                // Wraps the raw service object in AccountInfoImpl, then goes through Account so
                // the status flag and the event follow.
                Account = new Impl.AccountInfoImpl(value);
            }
        }

        public void Subscribe()
        {
        }

        public void SetAccountUsedSize(long usedSize)
        {
            // Needs an account already set, because the size is written before anything else.
            // Reassigning the same object runs the status update and the event again.
            accountInfo.UsedSize = usedSize;
            Account = accountInfo;
        }

        void SetAppStatuses()
        {
            if (accountInfo != null)
            {
                // A null account skips this, so the previous full flag stays as it was.
                ApplicationStatus.Instance.IsAccountFull = accountInfo.Status == AccountStatus.Full;
            }
        }

        void FireAccountChanged(IAccountInfo newAccount)
        {
            // Skips raising when no handler is subscribed.
            if (AccountChanged != null)
            {
                AccountChanged(newAccount);
            }
        }
    }
}
