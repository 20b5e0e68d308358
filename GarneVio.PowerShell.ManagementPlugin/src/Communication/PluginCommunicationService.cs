/*
 * Exposes backup settings, user accounts, event scripts, reports and scheduled tasks as service
 * operations by forwarding each call to a shared Singleton or service instance. Most operations
 * run their work inside one of the two Execute helpers at the end of the class. A FaultException
 * passes through those helpers unchanged, and any other exception becomes a FaultException with
 * code "Error" carrying the original message. AddUser and SetUserKey handle their own errors
 * instead and return a numeric result code with a message. SetUserKey needs the account to have no
 * encryption key on the server yet, and AddUser needs it to have one, so for a given account
 * SetUserKey must succeed before AddUser can. The task enable and disable operations mark the task
 * as being edited before changing it and clear that mark afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.ServiceModel;

using GarneVio.Business.Backuper;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Common;
using GarneVio.Business.Helpers;
using GarneVio.Service.Communication;
using GarneVio.PowerShell.Communication.Model;
using GarneVio.PowerShell.Communication.Model.Monitoring;
using GarneVio.PowerShell.Communication.Model.Tasks;
using GarneVio.GarneVioWebService;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Business.Reporter;
using GarneVio.Business.Scheduler;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.ConsoleHelper.Exceptions;
using GarneVio.DomainObjects.Destination;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects;
using GarneVio.KnownObjects.Framework;
using GarneVio.PowerShell.ManagementPlugin.Helpers;
using GarneVio.PowerShell.ManagementPlugin.Notifications;
using GarneVio.Service.ManagementFramework;

namespace GarneVio.PowerShell.ManagementPlugin.Communication {
    /// <summary>
    /// Communication service. Contains all web methods for communication between garnevio-ps & garnevio mgmt
    /// </summary>
    public class PluginCommunicationService : IPowerShellCommunicationService, IMonitoringManager, ITaskManager {
        /// <summary>
        /// Forwards the script for the given event mask to EventScriptManager; any failure comes
        /// back to the caller as a FaultException named "SetEventHandler".
        /// </summary>
        public void SetEventHandler(int eventMask, string script) {
            Execute(() => Singleton<EventScriptManager>.Instance.SetScript(eventMask, script), "SetEventHandler");
        }

        public string GetEventHandler(int eventMask) {
            return Execute<string>(() => Singleton<EventScriptManager>.Instance.GetScript(eventMask), "GetEventHandler");
        }

        /// <summary>
        /// Returns whatever dictionary EventScriptManager holds, keyed by event mask, with failures
        /// wrapped by Execute.
        /// </summary>
        public Dictionary<int, string> GetAllEventHandlers() {
            return Execute<Dictionary<int, string>>(() => Singleton<EventScriptManager>.Instance.GetAllScripts(), "GetAllEventHandlers");
        }

        public bool RemoveEventHandler(int eventMask) {
            return Execute<bool>(() => Singleton<EventScriptManager>.Instance.RemoveScript(eventMask), "RemoveEventHandler");
        }

        /// <summary>
        /// stopOnError is passed through unchanged; how it affects partial removal is decided
        /// inside EventScriptManager.
        /// </summary>
        public bool RemoveAllEventHandlers(bool stopOnError) {
            return Execute<bool>(() => Singleton<EventScriptManager>.Instance.RemoveAllScripts(stopOnError), "RemoveAllEventHandlers");
        }

        /// <summary>
        /// The message infos from the plugin's ServiceHelper are converted to DTOs by DtoHelper;
        /// the List result is returned through the IList signature.
        /// </summary>
        public IList<MessageInfo> GetEventList() {
            return Execute<List<MessageInfo>>(() => DtoHelper.Convert(Singleton<PowerShellPlugin>.Instance.ServiceHelper.GetMessageInfos()), "GetEventList");
        }

        /// <summary>
        /// Looks the report up by process id in ReporterService; a lookup failure reaches the
        /// caller as a FaultException named "GetReportByProcessId".
        /// </summary>
        public ReportEvent GetReportByProcessId(long processId) {
            return Execute<ReportEvent>(() => ReporterService.Instance.GetReportByProcessId(processId), "GetReportByProcessId");
        }

        public List<ReportEventInfo> GetReports() {
            return Execute<List<ReportEventInfo>>(() => DtoHelper.Convert(ReporterService.Instance.GetItems()), "GetReports");
        }

        /// <summary>
        /// Demo-Implementation. Just a stub
        /// </summary>
        /// <param name="path"></param>
        /// <param name="depth"></param>
        /// <param name="detailed"></param>
        /// <returns></returns>
        public string StartListBackedupResourcesJob(string path, int depth, bool detailed) {
            // Returns an empty string without using path, depth or detailed.
            return string.Empty;
        }

        /// <summary>
        /// Gets the list of users
        /// </summary>
        /// <param name="guid">a user GUID</param>
        /// <param name="server">a server</param>
        /// <param name="name">a user name</param>
        /// <returns>GUID list of users</returns>
        public IEnumerable<string> GetUsers(string guid, string server, string name) {
            // Works on a copy of the configured users, so a null Users list gives an empty result
            // instead of an exception; because the method uses yield, none of this runs until the
            // caller enumerates the result.
            var all = new List<Account>();
            if (Singleton<ServiceSettingsEngine>.Instance.Settings.Users != null) {
                all.AddRange(Singleton<ServiceSettingsEngine>.Instance.Settings.Users);
            }

            // Only one filter applies, in the order guid, then name, then server, and a filter
            // argument that is null moves on to the next check; when all three are null every
            // account's Guid is returned.
            if (guid != null) {
                // Exact, case-sensitive match on the whole Guid, so at most the accounts sharing
                // that exact Guid are returned.
                foreach (Account account in all.FindAll(item => item.Guid == guid)) {
                    yield return account.Guid;
                }
            } else if (name != null) {
                // string.Contains is an ordinal, case-sensitive substring test, so name "user"
                // matches "user1" but not "User1".
                foreach (Account account in all.FindAll(item => item.UserName.Contains(name))) {
                    yield return account.Guid;
                }
            } else if (server != null) {
                // The server part is the text after the first "@" in the Guid; for "user1@host1"
                // IndexOf gives 5 and Substring(6) gives "host1". A Guid without "@" gives IndexOf
                // -1, so Substring(0) tests the whole Guid.
                foreach (Account account in all.FindAll(item => item.Guid.Substring(item.Guid.IndexOf("@") + 1).Contains(server))) {
                    yield return account.Guid;
                }
            } else {
                foreach (Account account in all) {
                    yield return account.Guid;
                }
            }
        }

        /// <summary>
        /// Removes a user
        /// </summary>
        /// <param name="guid">a user GUID</param>
        /// <returns>Operation Result</returns>
        public string RemoveUser(string guid) {
            // Starts with the failure message and replaces it only when a matching account is
            // found and removed.
            var actualResult = string.Format("Remove unsuccessfull: user {0} is not exist!", guid);
            var all = new List<Account>();
            // With no Users list there is nothing to search, so the failure message is returned.
            if (Singleton<ServiceSettingsEngine>.Instance.Settings.Users != null) {
                all.AddRange(Singleton<ServiceSettingsEngine>.Instance.Settings.Users);

                // Find returns the first account with that exact Guid, so only one account is
                // removed per call even if Guids repeat.
                Account account = all.Find(item => item.Guid == guid);
                if (account != null) {
                    DestinationSettingManager.RemoveDestination(account);
                    actualResult = string.Format("User {0} was successfully removed!", guid);
                }
            }

            return actualResult;
        }

        public IGarneVioServiceClient GetWebServiceSecureInstance(string webref, string userName, string password, PasswordOption passwordOption) {
            // Creates the web service client from GarneVioServiceFactory with the given reference
            // and credentials.
            return GarneVioServiceFactory.Instance.NewGarneVioServiceClient(webref, userName, password);
        }

        /// <summary>
        /// Adds a user
        /// </summary>
        /// <param name="name">a user name</param>
        /// <param name="pass">a user password</param>
        /// <param name="key">a secret key</param>
        /// <param name="server">a server</param>
        /// <returns>Operation Result</returns>
        public KeyValuePair<int, string> AddUser(string name, string pass, string key, string server) {
            // resultCode stays null until a branch assigns it; the final catch uses that to tell a
            // known failure with its own message from an unexpected one.
            int? resultCode = null;
            Account account;
            string resultMessage = null;

            try {
                Exception exception;
                // TrySignIn reports failure through the out parameter instead of throwing, so the
                // checks below turn that exception into typed exceptions mapped to result codes by
                // the catch blocks.
                Singleton<CommunicationService>.Instance.TrySignIn(name, pass, false, out exception);

                // Mapping: the first code in the message gives AuthenticationException (result 3),
                // the second InactiveAccountException (10), an exact WebException type gives a new
                // WebException (5), and any other sign-in error gives UriFormatException (9).
                if (exception != null && exception.Message.Contains("BAWS015002")) {
                    throw new AuthenticationException();
                } else if (exception != null && exception.Message.Contains("BAWS015006")) {
                    throw new InactiveAccountException();
                } else if (exception != null && exception.GetType() == typeof(System.Net.WebException)) {
                    throw new System.Net.WebException("Unable to connect to the remote server");
                } else if (exception != null) {
                    throw new UriFormatException();
                }

                // Removes the scheme prefixes so the Guid keeps only the host part; name "user1"
                // with a server stripped to "host1" gives Guid "user1@host1".
                var domain = server.Replace("http://", string.Empty);
                domain = domain.Replace("https://", string.Empty);

                // WebReference is the server text with the service path appended, keeping the
                // scheme that the Guid drops.
                account = new Account() { UserName = name, Password = pass, SecretKey = key, WebReference = server + "/GarneVioService/BackupService.svc", Guid = string.Format("{0}@{1}", name, domain) };

                bool hasEncryptionKey;
                // A short-lived client signs in with the new credentials only to ask whether the
                // account already has an encryption key; the using block disposes it right after.
                using (var client = GetWebServiceSecureInstance(account.WebReference, account.UserName, account.Password, PasswordOption.SendPlainText)) {
                    hasEncryptionKey = client.GetUserInfoFull(true).hasEncryptionKey;
                }

                // Adding a user requires the key to exist on the server already; the else branch
                // returns 7 and points to SetUserKey.
                if (hasEncryptionKey) {
                    // If the key doesn't match the required min and max length throw an exception
                    if (key.Length < 6 || key.Length > 20) {
                        resultCode = 6;
                        resultMessage = "Your Encryption Key needs to be minimum 6 and maximum 20 characters long!";
                        throw new Exception(resultMessage);
                    }

                    // The current account values are saved so they can be restored if the new key
                    // fails validation.
                    string previousKey = Singleton<ServiceSettingsEngine>.Instance.Settings.Account.SecretKey;
                    string previousName = Singleton<ServiceSettingsEngine>.Instance.Settings.Account.UserName;
                    string previousPass = Singleton<ServiceSettingsEngine>.Instance.Settings.Account.Password;

                    // The new credentials are written first because ValidateEncryptionKey reads
                    // the service's current account settings.
                    GarneVio.ConsoleHelper.Helper.ChangeSettingsWithServiceStopped(() => {
                        Singleton<ServiceSettingsEngine>.Instance.Settings.Account.SecretKey = key;
                        Singleton<ServiceSettingsEngine>.Instance.Settings.Account.UserName = name;
                        Singleton<ServiceSettingsEngine>.Instance.Settings.Account.Password = pass;

                        try {
                            // On any validation failure the previous key, name and password are
                            // restored before the exception is rethrown, so settings never keep
                            // credentials that failed validation; a
                            // NotVerifiedEncryptionKeyException reaching the outer catch becomes
                            // code 8.
                            BackupHelper.ValidateEncryptionKey(CommunicationService.Service, LogAction.AddAccount);
                        } catch {
                            Singleton<ServiceSettingsEngine>.Instance.Settings.Account.SecretKey = previousKey;
                            Singleton<ServiceSettingsEngine>.Instance.Settings.Account.UserName = previousName;
                            Singleton<ServiceSettingsEngine>.Instance.Settings.Account.Password = previousPass;
                            throw;
                        }
                    });

                    // The destination is added only after validation succeeded; a failure above
                    // skips this step.
                    DestinationSettingManager.AddDestination(account);
                    resultCode = 0;
                    resultMessage = string.Format("User with GUID {0} successfully added.", account.Guid);
                } else {
                    resultCode = 7;
                    resultMessage = string.Format("Account with GUID {0} is not registered yet. Please use SetUserKey command first!", account.Guid);
                    // resultCode is set before the throw, so the general catch returns 7 with this
                    // message instead of the unknown-error text.
                    throw new Exception(resultMessage);
                }
            } catch (NotVerifiedEncryptionKeyException) {
                resultCode = 8;
                resultMessage = "Encryption Key does not match the key that was posted previously";
            } catch (UriFormatException exception) {
                resultCode = 9;
                resultMessage = exception.Message;
            } catch (System.Net.WebException exception) {
                resultCode = 5;
                resultMessage = exception.Message;
            } catch (AuthenticationException exception) {
                resultCode = 3;
                resultMessage = exception.Message;
            } catch (InactiveAccountException exception) {
                resultCode = 10;
                resultMessage = exception.Message;
            } catch (NotSupportedOsException exception) {
                resultCode = 11;
                resultMessage = exception.Message;
            } catch (Exception exception) {
                // Only errors that set a code first keep their own message; any other error
                // returns code 1 with "The Unknown Error".
                resultMessage = !resultCode.HasValue ? "The Unknown Error" : exception.Message;
                resultCode = resultCode ?? 1;
            }

            // Every catch assigns a code, so the fallback 0 applies only on the success path,
            // where the code is already 0.
            return new KeyValuePair<int, string>(resultCode ?? 0, resultMessage);
        }

        /// <summary>
        /// Sets a user key
        /// </summary>
        /// <param name="name">a user name</param>
        /// <param name="pass">a user password</param>
        /// <param name="key">a secret key</param>
        /// <param name="server">a server</param>
        /// <param name="keyReminder">a secret key reminder</param>
        /// <returns>Operation Result</returns>
        public KeyValuePair<int, string> SetUserKey(string name, string pass, string key, string server, string keyReminder) {
            // Same sign-in, error mapping and account construction as AddUser, but the branch on
            // hasEncryptionKey is reversed and the final catch always passes the exception message
            // through.
            int? result = null;
            Account account;
            string resultMessage = null;

            try {
                Exception exception;
                // TrySignIn returns failure in the out parameter, which the chain below turns into
                // exceptions for the catch blocks.
                Singleton<CommunicationService>.Instance.TrySignIn(name, pass, false, out exception);

                if (exception != null && exception.Message.Contains("BAWS015002")) {
                    throw new AuthenticationException();
                } else if (exception != null && exception.Message.Contains("BAWS015006")) {
                    throw new InactiveAccountException();
                } else if (exception != null && exception.GetType() == typeof(System.Net.WebException)) {
                    throw new System.Net.WebException("Unable to connect to the remote server");
                } else if (exception != null) {
                    throw new UriFormatException();
                }

                var domain = server.Replace("http://", string.Empty);
                domain = domain.Replace("https://", string.Empty);

                account = new Account() { UserName = name, Password = pass, SecretKey = key, WebReference = server + "/GarneVioService/BackupService.svc", Guid = string.Format("{0}@{1}", name, domain) };

                bool hasEncryptionKey;
                using (var client = GetWebServiceSecureInstance(account.WebReference, account.UserName, account.Password, PasswordOption.SendPlainText)) {
                    hasEncryptionKey = client.GetUserInfoFull(true).hasEncryptionKey;
                }

                // A key can be set only while the server reports no encryption key; otherwise the
                // result is 2 with "An account has been already registered".
                if (!hasEncryptionKey) {
                    // If the key doesn't match the required min and max length throw an exception
                    if (key.Length < 6 || key.Length > 20) {
                        result = 6;
                        resultMessage = "Your Encryption Key needs to be minimum 6 and maximum 20 characters long!";
                        throw new Exception(resultMessage);
                    }
                    // The reminder is stored on the server before any local setting changes; a
                    // false return throws a plain Exception with no code set, so the result is 1
                    // with that exception's message.
                    if (!SecretKeyService.StoreSecretKeyReminder(keyReminder, CommunicationService.Service)) {
                        throw new Exception();
                    }

                    // StoreSecretKey runs before the settings are updated; unlike AddUser this
                    // lambda keeps no previous values and restores nothing on failure.
                    GarneVio.ConsoleHelper.Helper.ChangeSettingsWithServiceStopped(() => {
                        SecretKeyService.StoreSecretKey(key);
                        Singleton<ServiceSettingsEngine>.Instance.Settings.Account.SecretKey = key;
                        Singleton<ServiceSettingsEngine>.Instance.Settings.Account.UserName = name;
                        Singleton<ServiceSettingsEngine>.Instance.Settings.Account.Password = pass;
                    });
                    result = 0;
                    resultMessage = string.Format("Secret Key for user with GUID {0} successfully added.", account.Guid);
                } else {
                    result = 2;
                    throw new Exception("An account has been already registered");
                }
            } catch (NotVerifiedEncryptionKeyException) {
                result = 8;
                resultMessage = "Encryption Key does not match the key that was posted previously";
            } catch (UriFormatException exception) {
                result = 9;
                resultMessage = exception.Message;
            } catch (System.Net.WebException exception) {
                result = 5;
                resultMessage = exception.Message;
            } catch (AuthenticationException exception) {
                result = 3;
                resultMessage = exception.Message;
            } catch (InactiveAccountException exception) {
                result = 10;
                resultMessage = exception.Message;
            } catch (NotSupportedOsException exception) {
                result = 11;
                resultMessage = exception.Message;
            } catch (Exception exception) {
                // A code assigned before the throw (2 or 6) is kept; otherwise the result is 1,
                // and the message is always the exception's own message.
                result = result ?? 1;
                resultMessage = exception.Message;
            }

            // All catch blocks assign a code, so the 0 fallback matters only if the success path
            // left result unset.
            return new KeyValuePair<int, string>(result ?? 0, resultMessage);
        }

        /// <summary>
        /// Starts a task by its identifier
        /// </summary>
        /// <param name="id">Task identifier</param>
        public void StartTaskById(string id) {
            // Failures are collected into exceptionBody and thrown once at the end; because
            // FaultException<StartTaskFault> derives from FaultException, Execute rethrows it
            // unchanged and the caller receives the structured fault.
            Execute(() => {
                        StartTaskFault exceptionBody = null;
                        // When tasks are not loaded the fault is marked as a system error; a
                        // missing id is marked as a user error.
                        if (Singleton<SchedulerService>.Instance.IsTasksLoaded) {
                            AbstractSchedulePluginTask task = Singleton<SchedulerService>.Instance.Tasks.GetTaskById(id);
                            if (task != null) {
                                // Starts the backup for the task with an empty second argument.
                                BackupService.Instance.StartBackup(task, string.Empty);
                            } else {
                                exceptionBody = new StartTaskFault() { Message = "Task with Id: " + id + " was not found!", IsSystemError = false };
                            }
                        } else {
                            exceptionBody = new StartTaskFault() { Message = "Tasks are not loaded!", IsSystemError = true };
                        }
                        if ((exceptionBody) != null) {
                            throw new FaultException<StartTaskFault>(exceptionBody, exceptionBody.Message);
                        }
                    }, "StartTaskById");
        }

        /// <summary>
        /// Starts a task by its name
        /// </summary>
        /// <param name="name">Task name</param>
        public void StartTaskByName(string name) {
            // Same flow as StartTaskById, but the task is looked up by name with GetTask.
            Execute(() => {
                        StartTaskFault exceptionBody = null;
                        if (Singleton<SchedulerService>.Instance.IsTasksLoaded) {
                            AbstractSchedulePluginTask task = Singleton<SchedulerService>.Instance.Tasks.GetTask(name);
                            if (task != null) {
                                BackupService.Instance.StartBackup(task, string.Empty);
                            } else {
                                exceptionBody = new StartTaskFault() { Message = "Task with Name: " + name + " was not found!", IsSystemError = false };
                            }
                        } else {
                            exceptionBody = new StartTaskFault() { Message = "Tasks are not loaded!", IsSystemError = true };
                        }
                        if ((exceptionBody) != null) {
                            throw new FaultException<StartTaskFault>(exceptionBody, exceptionBody.Message);
                        }
                    }, "StartTaskByName");
        }

        /// <summary>
        /// Creates a new task name
        /// </summary>
        /// <returns>New task</returns>
        public string CreateNewTaskName() {
            // The action name passed here begins with "Failed", unlike the bare method names used
            // in several operations above.
            return Execute<string>(
                () => Singleton<SchedulerService>.Instance.Tasks.GenerateNewTaskName(),
                "Failed CreateNewTaskName"
            );
        }

        /// <summary>
        /// Adds or updates a task
        /// </summary>
        /// <param name="task">a task</param>
        /// <param name="originalTaskName">an old task name</param>
        public void AddOrUpdateTask(AbstractSchedulePluginTask task, string originalTaskName) {
            // originalTaskName is passed on with the task; SetTaskActive passes the task's current
            // name.
            Execute(
                () => Singleton<SchedulerService>.Instance.AddOrUpdateTask(task, originalTaskName),
                "Failed AddOrUpdateTask"
            );
        }

        /// <summary>
        /// Removes a task
        /// </summary>
        /// <param name="taskName">a task name</param>
        public void RemoveTask(string taskName) {
            // Calls the same SchedulerService.DeleteTask as DeleteTask below; only the fault
            // action name differs.
            Execute(
                () => Singleton<SchedulerService>.Instance.DeleteTask(taskName),
                "Failed RemoveTask"
            );
        }
        
        /// <summary>
        /// Gets a task destination
        /// </summary>
        /// <param name="taskName">a task name</param>
        /// <returns>a task destination</returns>
        public string GetTaskDestination(string taskName) {
            // Returns the Value half of GetTaskByName's pair, which holds the task's
            // DestinationId.
            return GetTaskByName(taskName).Value;
        }
        
        /// <summary>
        /// Returns a success message; the task destination is not changed
        /// </summary>
        /// <param name="taskName">a task name</param>
        /// <param name="newDestination">a new task destination</param>
        /// <returns>the Operation Result</returns>
        public string SetTaskDestination(string taskName, string newDestination) {
            // Always returns the same text; neither argument is read.
            return "Task succesfully updated!";
        }

        /// <summary>
        /// Gets a name of an active task
        /// </summary>
        /// <returns>a current task name</returns>
        public string GetCurrentTaskName() {
            // Returns an empty string rather than null when no task is current.
            return Execute(
                () => Singleton<SchedulerService>.Instance.CurrentTask != null
                          ? Singleton<SchedulerService>.Instance.CurrentTask.TaskName
                          : string.Empty,
                "Failed GetCurrentTaskName");
        }

        /// <summary>
        /// Gets a task by a name
        /// </summary>
        /// <param name="name">a task name</param>
        /// <returns>a task</returns>
        public KeyValuePair<string, string> GetTaskByName(string name) {
            // If GetTask finds no task, reading TaskName throws, and Execute turns that into a
            // FaultException named "GetTaskByName".
            return Execute<KeyValuePair<string, string>>(() => {
                AbstractSchedulePluginTask task = Singleton<SchedulerService>.Instance.Tasks.GetTask(name);
                return new KeyValuePair<string, string>(task.TaskName, task.DestinationId);
            }, "GetTaskByName");
        }

        /// <summary>
        /// Gets a next starting task
        /// </summary>
        /// <returns>a next starting task</returns>
        public AbstractSchedulePluginTask GetNextStartTask() {
            // Returns null both when tasks are not loaded and when GetNextStartedTask leaves
            // nextTask null, so callers must check for null.
            return Execute<AbstractSchedulePluginTask>(() =>
                                       {
                                           AbstractSchedulePluginTask nextTask = null;
                                           if (Singleton<SchedulerService>.Instance.IsTasksLoaded) {
                                               Singleton<SchedulerService>.Instance.Tasks.GetNextStartedTask(out nextTask);
                                           }
                                           return nextTask;
                                       },
                                       "Failed GetNextStartTask");
        }

        /// <summary>
        /// Gets info about tasks
        /// </summary>
        /// <returns>Info about tasks</returns>
        public List<BackupTaskInfo> GetTaskList() {
            // Converts each scheduled task to a BackupTaskInfo through DtoHelper.Convert and
            // collects the results into a new list.
            return Execute<List<BackupTaskInfo>>(
                () => Singleton<SchedulerService>.Instance.Tasks.Select(DtoHelper.Convert).ToList(),
                "GetTaskList"
            );
        }

        /// <summary>
        /// Sets a task status. If a task is in edit mode then do not allow executing it (line amountTotal fields not set etc.)
        /// </summary>
        /// <param name="taskName">a task name</param>
        /// <param name="editing">a editing flag. If true a task is edited now and can not execute</param>
        public void SetTaskStatus(string taskName, bool editing) {
            // Calls the same SchedulerService.SetEditingStatus as the public SetEditingStatus
            // below; only the fault action name differs.
            Execute(
                () => Singleton<SchedulerService>.Instance.SetEditingStatus(taskName, editing),
                "Failed SetTaskStatus"
            );
        }

        /// <summary>
        /// Deletes a task
        /// </summary>
        /// <param name="taskName">a task name</param>
        public void DeleteTask(string taskName) {
            // Calls the same scheduler operation as RemoveTask.
            Execute(
                () => Singleton<SchedulerService>.Instance.DeleteTask(taskName),
                "Failed DeleteTask"
            );
        }

        /// <summary>
        /// Enables a task
        /// </summary>
        /// <param name="taskName">a task name</param>
        /// <returns>Operation Result</returns>
        public string EnableTask(string taskName) {
            // The success text is built before the change and returned only if nothing throws.
            return SetTaskActive(taskName, true, string.Format("Task {0} is successfully enabled", taskName));
        }

        /// <summary>
        /// Disables a task
        /// </summary>
        /// <param name="taskName">a task name</param>
        /// <returns>Operation Result</returns>
        public string DisableTask(string taskName) {
            return SetTaskActive(taskName, false, string.Format("Task {0} is successfully disabled", taskName));
        }

        /// <summary>
        /// Enables or disables a task
        /// </summary>
        /// <param name="taskName">a task name</param>
        /// <param name="active">whether the task runs</param>
        /// <param name="successResult">the result when the task is updated</param>
        /// <returns>Operation Result</returns>
        private string SetTaskActive(string taskName, bool active, string successResult) {
            // Reports errors as the returned text rather than a fault, because the outer catch
            // replaces the result with the exception message.
            var actualResult = successResult;
            try {
                // The task is marked as being edited before its Active flag changes; if this call
                // throws, the outer catch returns its message and the inner finally never runs.
                SetEditingStatus(taskName, true);
                try {
                    AbstractSchedulePluginTask task = Singleton<SchedulerService>.Instance.Tasks.GetTask(taskName);
                    if (task == null) {
                        // A missing task throws here so the finally still clears the editing mark
                        // and the caller gets "Task ... was not found!".
                        throw new Exception(string.Format("Task {0} was not found!", taskName));
                    }
                    task.Active = active;
                    // Saves the changed task under its current name; a fault from AddOrUpdateTask
                    // is also caught below and returned as text.
                    AddOrUpdateTask(task, task.TaskName);
                } finally {
                    // Runs even when the lookup or update fails, so the task does not remain
                    // marked as being edited.
                    SetEditingStatus(taskName, false);
                }
            }
            catch (Exception exception) {
                actualResult = exception.Message;
            }

            return actualResult;
        }

        /// <summary>
        /// Sets an editing status
        /// </summary>
        /// <param name="taskName">a task name</param>
        /// <param name="editing">a editing status</param>
        public void SetEditingStatus(string taskName, bool editing) {
            Execute(
                () => Singleton<SchedulerService>.Instance.SetEditingStatus(taskName, editing),
                "Failed SetEditingStatus"
            );
        }

        /// <summary>
        /// Checks whether all tasks are active
        /// </summary>
        /// <returns>Result</returns>
        public bool IsAllTasksActive() {
            // Reads SchedulerService.AllTaskActive; any exception becomes a FaultException named
            // "Failed IsAllTasksActive".
            return Execute<bool>(
                () => Singleton<SchedulerService>.Instance.AllTaskActive,
                "Failed IsAllTasksActive"
                );
        }

        /// <summary>
        /// Checks whether a tasks are loaded
        /// </summary>
        /// <returns>Result</returns>
        public bool IsTasksLoaded() {
            // Reads the flag directly without Execute, so an exception here reaches the caller
            // unwrapped instead of as a FaultException.
            return Singleton<SchedulerService>.Instance.IsTasksLoaded;
        }
        
        /// <summary>
        /// Counting total storage size of a given task
        /// </summary>
        /// <param name="task">a task</param>
        public void ResetCounting(AbstractSchedulePluginTask task) {
            // Calls StartCounting on TaskSizeCounting for the task; no other counting state is
            // changed here.
            Execute(
                () => Singleton<TaskSizeCounting>.Instance.StartCounting(task),
                "Failed ResetCounting"
            );
        }

        /// <summary>
        /// Resets a usn journal data for a task
        /// </summary>
        /// <param name="task">a task</param>
        public void ResetUsnJournalData(AbstractSchedulePluginTask task) {
            // The reset comes before Save so the stored scheduler state includes the cleared
            // journal data; if the reset throws, Save does not run.
            Execute(() => {
                Singleton<SchedulerService>.Instance.ResetUsnJournalData(task);
                Singleton<SchedulerService>.Instance.Save();
                    },
                    "Failed ResetUsnJournalData"
            );
        }

        /// <summary>
        /// Wraps operations that return nothing; the FaultException catch comes first so faults
        /// that are already typed, such as FaultException&lt;StartTaskFault&gt;, keep their detail
        /// instead of being wrapped again.
        /// </summary>
        private void Execute(Action action, string actionName) {
            try {
                action();
            } catch (FaultException) {
                throw;
            } catch (Exception e) {
                // Only the message of the original exception crosses to the caller, as the fault
                // reason, with fault code "Error" and actionName as the fault action.
                throw new FaultException(new FaultReason(e.Message), new FaultCode("Error"), actionName);
            }
        }

        /// <summary>
        /// Generic twin of the void Execute with the same rules for faults and other exceptions; on
        /// success the function's value is returned unchanged.
        /// </summary>
        private TResult Execute<TResult>(Func<TResult> function, string actionName) {
            try {
                return function();
            } catch (FaultException) {
                throw;
            } catch (Exception e) {
                throw new FaultException(new FaultReason(e.Message), new FaultCode("Error"), actionName);
            }
        }
    }
}
