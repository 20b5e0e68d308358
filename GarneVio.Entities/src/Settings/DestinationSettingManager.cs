/*
 * Adds, replaces and removes accounts in the shared Settings.Users array of the
 * ServiceSettingsEngine singleton, keyed by account Guid. Each add or remove builds a new array of
 * exact length and assigns it back, so anyone holding the old array does not see the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarneVio.KnownObjects.Framework;
namespace GarneVio.Entities.Settings
{
    public static class DestinationSettingManager
    {
        public static void AddDestination(Account account)
        {
            var foundDestination = FindDestination(Singleton<ServiceSettingsEngine>.Instance.Settings.Users, account.Guid);
            if (foundDestination != null)
            {
                // A duplicate GUID is rejected before any change, leaving the array untouched.
                throw new ArgumentException(string.Format("Failed to add user with GUID {0}. User already exists", account.Guid));
            }
            var users = new List<Account>(Singleton<ServiceSettingsEngine>.Instance.Settings.Users) { account };
            Singleton<ServiceSettingsEngine>.Instance.Settings.Users = new Account[users.Count];
            for (int i = 0; i < users.Count; i++)
            {
                Singleton<ServiceSettingsEngine>.Instance.Settings.Users[i] = users[i];
            }
        }

        public static void EditDestination(string guid, Account account)
        {
            var foundDestination = FindDestination(Singleton<ServiceSettingsEngine>.Instance.Settings.Users, account.Guid);
            // Rejects the edit only when a different entry already owns the new Guid; keeping the
            // same Guid, or switching to an unused one, passes. Every entry whose Guid equals guid
            // is replaced, and if none matches nothing changes.
            if (foundDestination != null && foundDestination.Guid != guid)
            {
                throw new ArgumentException(string.Format("Failed to edit user with GUID {0}. User already exists", account.Guid));
            }
            for (int i = 0; i < Singleton<ServiceSettingsEngine>.Instance.Settings.Users.Length; i++)
            {
                if (Singleton<ServiceSettingsEngine>.Instance.Settings.Users[i].Guid == guid)
                {
                    Singleton<ServiceSettingsEngine>.Instance.Settings.Users[i] = account;
                }
            }
        }

        public static void RemoveDestination(Account account)
        {
            var users = new List<Account>(Singleton<ServiceSettingsEngine>.Instance.Settings.Users);
            // List.Remove drops only the first entry equal to account; when none is equal, the
            // array is rebuilt unchanged.
            users.Remove(account);
            Singleton<ServiceSettingsEngine>.Instance.Settings.Users = new Account[users.Count];
            for (int i = 0; i < users.Count; i++)
            {
                Singleton<ServiceSettingsEngine>.Instance.Settings.Users[i] = users[i];
            }
        }

        static Account FindDestination(IEnumerable<Account> destinations, string guid)
        {
            return destinations.FirstOrDefault(destination => destination.Guid == guid);
        }
    }
}
