/*
 * The client's twin of the service's AccountInfoEngineService: the account as the service reports
 * it, refreshed on request and on the AccountInfoChanged callback, with its usage for display.
 */
using System;
using GarneVio.Client.Shared.IO;
using GarneVio.Entities;
using GarneVio.KnownObjects.Framework;

namespace GarneVio.Client.Facade
{
    public class AccountInfoEngineClient : Singleton<AccountInfoEngineClient>
    {
        private IAccountInfo account;

        public event Action<IAccountInfo> AccountChanged;

        private AccountInfoEngineClient()
        {
            ApplicationManager.Proxy.Callbacks.AccountInfoChanged += OnAccountChanged;
        }

        public IAccountInfo Account
        {
            get { return account; }
        }

        public bool IsUnlimited
        {
            get { return account == null || account.MaxSize == -1; }
        }

        public void RefreshAccount()
        {
            OnAccountChanged(ApplicationManager.Proxy.RemoteService.GetCurrentAccountInfo());
        }

        /// <summary>Used space in percent of the account's size (MaxSize is in MB).</summary>
        public int GetAccountUsage()
        {
            if (IsUnlimited || account.MaxSize <= 0) return 0;
            return (int)Math.Min(100, account.UsedSize * 100 / (account.MaxSize * 1000000L));
        }

        public string GetAccountUsageText()
        {
            return account == null ? string.Empty : Format.GetHumanSize(account.UsedSize);
        }

        private void OnAccountChanged(IAccountInfo newAccount)
        {
            account = newAccount;
            if (AccountChanged != null) AccountChanged(newAccount);
        }
    }
}
