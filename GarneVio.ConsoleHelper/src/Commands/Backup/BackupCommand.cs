/*
 * Runs a backup of one named scheduler task from the console and returns it as a command result.
 * DoExecute checks the account's encryption key, storing the supplied key first when the account
 * has none. It then waits for the scheduler to load its tasks and starts the task, with or without
 * a uid. During the run, a private observer attached to the backup service's subject prints each
 * backed-up file. The observer is detached in a finally block, and any exception from the try
 * block goes into the result instead of being thrown.
 */
using System;
using GarneVio.Business.Backuper;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Common;
using GarneVio.Business.Scheduler;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Entities;
using GarneVio.Interfaces;
using GarneVio.ConsoleHelper.Base;
using GarneVio.ConsoleHelper.Exceptions;
using GarneVio.KnownObjects;
using GarneVio.KnownObjects.Framework;
using GarneVio.Service.Communication;
using GarneVio.Client.Shared.Helpers;
using GarneVio.Entities.Settings;

namespace GarneVio.ConsoleHelper.Commands.Backup
{
    public class BackupCommand : AbstractCommand
    { 
        /// <summary>
        /// Only the two backed-up-file modes print a line; every other mode is ignored.
        /// </summary>
        private class BackupMessageObserver : IObserver
        {
            public void Update(ISubject subject, string mode, object data)
            {
                switch (mode)
                {
                    case "backuped-unchangedfile":
                    case "backuped-newfile":
                        // The verbatim pattern is a colon followed by two backslashes, so a
                        // doubled separator after a drive letter collapses to one, e.g.
                        // C:\\Data\a.txt becomes C:\Data\a.txt, before the friendly-name
                        // conversion.
                        string path = VssNameCorrector.GetFriendlyName(data.ToString().Replace(@":\\", @":\"));
                        Console.WriteLine(path);
                        break;
                }
            }
        }

        /// <summary>
        /// Polls every 10 ms for at most 1000 rounds, about 10 seconds, and returns whether or not
        /// loading finished, so the task lookup below runs regardless.
        /// </summary>
        private void WaitTillTasksWillBeLoaded()
        {
            for(int i = 0; !SchedulerService.Instance.IsTasksLoaded && i < 1000; i++)
            {
                System.Threading.Thread.Sleep(10);
            }
        }

        protected override ICommandResult DoExecute()
        {
            // This check sits outside the try block, so its exception reaches the caller instead
            // of being wrapped into a BackupCommandResult.
            if (RegistryHelper.IsUserMigrated())
            {
                throw new ApplicationException(
                    "Backup is not supported. Please follow the link " + ServiceSettingsEngine.Instance.Settings.BorisReference);
            }

            BackupHelper.DoInitPlugins();

            BackupParameters param = (BackupParameters)CommandParameters;

            IObserver observer = new BackupMessageObserver();
            Exception exc = null;
            try
            {
                
                // Attached before any work so the printed output covers the whole run; the finally
                // block detaches it so the observer does not stay attached to the singleton
                // service between runs.
                BackupService.Instance.Subject.Attach(observer);

                AccountInfo info = GarneVio.Business.Backuper.Common.BackupHelper.GetAccountInfo();
                // The supplied key is checked and stored only when the account has no key yet;
                // otherwise this method does not use it.
                if (!info.hasEncryptionKey)
                {
                    // The bounds are inclusive: keys of 6 and 20 characters pass, while keys of 5
                    // or 21 characters throw.
                    if (param.Key.Length < 6 || param.Key.Length > 20)
                    {
                        throw new Exception("Your Encryption Key needs to be minimum 6 and maximum 20 characters long!");
                    }

                    SecretKeyService.StoreSecretKey(param.Key);
                }

                BackupHelper.ValidateEncryptionKey(CommunicationService.Service, LogAction.StartBackup);

                WaitTillTasksWillBeLoaded();

                AbstractSchedulePluginTask task = Singleton<SchedulerService>.Instance.Tasks.GetTask(param.TaskName);

                if (task == null)
                {
                    throw new TaskNotFoundException(param.TaskName);
                }

                // A non-empty uid selects the BackupTask overload that also takes it; a null or
                // empty uid runs the task by name alone.
                if (!String.IsNullOrEmpty(param.Uid))
                {
                    Singleton<SchedulerService>.Instance.BackupTask(param.TaskName, param.Uid);
                }
                else
                {
                    Singleton<SchedulerService>.Instance.BackupTask(param.TaskName);
                }

            }
            catch(Exception ex)
            {
                // Captured rather than rethrown so the result can report both the failure and the
                // backup report status.
                exc = ex;
            }
            finally
            {
                BackupService.Instance.Subject.Detach(observer);
            }
            // The report status is read even after a failure; BackupCommandResult decides success
            // from both values.
            return new BackupCommandResult(exc, BackupReportSystem.Instance.ReportStatus);
        }

        protected override void VerifyParameterns()
        {   
            // Parameters that do not implement IVerifier are accepted without checks.
            IVerifier verifier = CommandParameters as IVerifier;
            if (verifier != null)
            {
                verifier.Validate();
            }
        }
    }
}
