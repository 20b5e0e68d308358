/*
 * Polls the online backup web service from a one-shot timer that reschedules itself after each
 * pass. A pass refreshes the communication service, then retries account-info and client-message
 * fetches with growing timeouts. It records the connected and credential-expired flags in
 * ApplicationStatus. The next interval depends on those flags and on a count of consecutive
 * expired-credential passes. Instance subscribers are notified after each completed pass, and
 * static SendMessage subscribers receive each fetched client message. Polling begins only after
 * RunChecking is called.
 */
using System;
using System.Linq;
using System.Threading;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.Service.Communication;
using GarneVio.Resources;
using GarneVio.GarneVioWebService;
using CBGarneVioService = GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Diagnostics.Interfaces;

namespace GarneVio.Service.Business
{
    public class WebServiceChecker : Singleton<WebServiceChecker>
    {
        public event Action OnlineBackupServiceModeChanged;
        /// <summary>
        /// Static, unlike OnlineBackupServiceModeChanged, so handlers attach without the singleton
        /// instance.
        /// </summary>
        public static event Action<CBGarneVioService.ClientMessage> SendMessage;
        Timer checkOnlineStatusTimer;
        /// <summary>
        /// Interval in milliseconds from the last completed pass; it is the base for doubling and
        /// the fallback delay after an exception.
        /// </summary>
        private int waitTime;
        /// <summary>
        /// Count of consecutive passes that ended with expired credentials; a pass without expiry
        /// resets it to 0.
        /// </summary>
        private int failedLoginsQuantity;

        WebServiceChecker()
        {
        }

        public void RunChecking()
        {
            // Only the first call creates the timer. Due time 0 runs a pass at once, and period -1
            // stops repeats, so each pass must reschedule itself through Change.
            if (checkOnlineStatusTimer == null)
                this.checkOnlineStatusTimer = new Timer(new TimerCallback(DoCheckOnlineStatus), null, 0, -1);
        }

        private void DoCheckOnlineStatus(object state)
        {
            // Returns without calling Change, so the timer does not fire again and polling ends.
            if (Singleton<ServiceSettingsEngine>.Instance.Settings.StartedWithoutAccountName) return;
            try
            {
                // When the service is expired, the network check is skipped, but the interval, the
                // counters and the event still run.
                if (!Singleton<ServiceSettingsEngine>.Instance.Settings.OnlineBackupServiceIsExpired)
                    DoCheckOnlineStatusService();
                // Runs before the counter update below, so it uses the count from earlier passes.
                waitTime = GetCheckInterval(ApplicationStatus.Instance.IsConnected);
                if (ApplicationStatus.Instance.IsCredentialExpried)
                {
                    failedLoginsQuantity++;
                    if (Singleton<ServiceSettingsEngine>.Instance.Settings.FirstFailedLoginDate == DateTime.MinValue)
                        Singleton<ServiceSettingsEngine>.Instance.Settings.FirstFailedLoginDate = DateTime.Now;
                }
                else { 
                    failedLoginsQuantity = 0;
                    if (Singleton<ServiceSettingsEngine>.Instance.Settings.FirstFailedLoginDate != DateTime.MinValue)
                        Singleton<ServiceSettingsEngine>.Instance.Settings.FirstFailedLoginDate = DateTime.MinValue;
                }
                if (OnlineBackupServiceModeChanged != null)
                    OnlineBackupServiceModeChanged();
                this.checkOnlineStatusTimer.Change(waitTime, -1);
            }
            catch (Exception exception)
            {
                ApplicationStatus.Instance.IsConnected = false;
                EventLogWriter.WriteWarning("Error during execution of the threaded method 'DoCheckOnlineStatus'", exception, LogAction.DoCheckOnlineStatus, LogType.UNHANDLED_EXCEPTION);
                // Reuses the last interval, or 5 seconds if no pass has completed yet.
                this.checkOnlineStatusTimer.Change(waitTime > 0 ? waitTime : 1000 * 5, -1);
            }
        }

        private int GetCheckInterval(bool isApplicationConnected)
        {
            int timeToWait;
            if (isApplicationConnected)
            {
                timeToWait = 1000 * 30;
            }
            else
                switch (failedLoginsQuantity)
                {
                    case 0 :
                    case 1 :
                    case 2 :
                        timeToWait = 1000 * 5; break;
                    case 3 :
                        timeToWait = 1000 * 60 * 5; break;
                    default:
                        // Doubles the previous wait unless the doubling would pass int.MaxValue.
                        // For example, after three expired passes the wait is 300000 ms, and the
                        // next offline pass waits 600000 ms.
                        timeToWait = waitTime > int.MaxValue / 2 ? waitTime : waitTime * 2; break;
                }
            return timeToWait;
        }

        private void DoCheckMessage()
        {
            if (!ApplicationStatus.Instance.IsProcessingBackupOrRestore)
            {
                CBGarneVioService.ClientMessage message = this.GetClientMessage(Singleton<ServiceSettingsEngine>.Instance.Settings.Language);
                if (WebServiceChecker.SendMessage != null)
                {
                    WebServiceChecker.SendMessage(message);
                }
            }
        }

        private CBGarneVioService.ClientMessage GetClientMessage(string language)
        {
            CBGarneVioService.ClientLanguageType clientLanguageType = ClientCulture.GetClientLanguageType(language);
            // Language code XX is treated as unknown and replaced with EN.
            if (clientLanguageType == GarneVio.GarneVioWebService.GarneVioServiceReference.ClientLanguageType.XX)
                clientLanguageType = ClientCulture.GetClientLanguageType("EN");
            try
            {
                return CommunicationService.Service.GetClientMessage(clientLanguageType);
            }
            catch (Exception e)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Error, new object[0], "Error occurred, when a client message is received from the server.", e.Message, LoggingHelper.RenderStackTrace(e));
                // After a failure, the fetch is retried once in EN. Any exception from that retry
                // reaches the caller.
                clientLanguageType = ClientCulture.GetClientLanguageType("EN");
                return CommunicationService.Service.GetClientMessage(clientLanguageType);
            }
        }

        private void DoCheckOnlineStatusService()
        {
            try
            {
                // A false result or any exception marks the application offline. During a backup
                // or restore, the flag is left as it is.
                if (Singleton<CommunicationService>.Instance.RefreshService(false))
                {
                    if (!ApplicationStatus.Instance.IsProcessingBackupOrRestore)
                        this.DoCheckService();
                }
                else
                    ApplicationStatus.Instance.IsConnected = false;
            }
            catch
            {
                ApplicationStatus.Instance.IsConnected = false;
            }
        }

        public void RefreshAccountInfo(bool retry = true, bool throwOnFailure = false)
        {
            try
            {
                // Looked up by the stored account user name. The profile goes into settings and
                // the full record into AccountInfoEngineService.
                var newInfo = CommunicationService.Service.GetAccountInfoAdmin(Singleton<ServiceSettingsEngine>.Instance.Settings.Account.UserName);
                Singleton<ServiceSettingsEngine>.Instance.Settings.UserProfile = newInfo.userProfile;
                Singleton<AccountInfoEngineService>.Instance.AccountInfo = newInfo;
            }
            catch (Exception)
            {
                // The first failure reinitialises the service from stored settings, logs in again
                // and retries once with retry off. A second failure is rethrown only when
                // throwOnFailure is set. Exceptions from the reinitialisation itself always
                // propagate.
                if (retry)
                {
                    InitCommunicationService();
                    Singleton<CommunicationService>.Instance.RefreshService(
                        Singleton<ServiceSettingsEngine>.Instance.Settings.Account.UserName,
                        Singleton<ServiceSettingsEngine>.Instance.Settings.Account.Password);
                    this.RefreshAccountInfo(false, throwOnFailure);
                }
                else if (throwOnFailure)
                    throw;
            }
        }

        private static void InitCommunicationService()
        {
            var account = Singleton<ServiceSettingsEngine>.Instance.Settings.Account;
            CommunicationService.InitCommunicationService(
                account.UserName,
                account.Password,
                Singleton<ServiceSettingsEngine>.Instance.Settings.ServiceTimeOut,
                account.WebReference,
                Singleton<ServiceSettingsEngine>.Instance.Settings.TrackLogsFolder,
                Singleton<ServiceSettingsEngine>.Instance.Settings.TrackServerResponse);
        }

        private void DoCheckService()
        {
            int maxServiceRetryCount = Singleton<ServiceSettingsEngine>.Instance.Settings.MaximumServiceRetryCount;
            Singleton<CommunicationService>.Instance.RefreshService(true);
            bool isConnected = false;
            bool isLoginExpired = false;
            // The override covers only the attempts in this block.
            using (var timeoutOverride = CommunicationService.Service.TimeoutOverride())
            {
                // With a retry count of 0 or less, no attempt runs and both flags end false.
                for (var i = 0; i < maxServiceRetryCount; i++)
                {
                    // The timeout grows by 4000 ms per attempt: 4000, 8000, 12000, and so on.
                    timeoutOverride.Value = 4000 * (i + 1);
                    try
                    {
                        this.RefreshAccountInfo(true, true);
                        this.DoCheckMessage();
                        isConnected = true;
                    }
                    catch (Exception exception)
                    {
                        isConnected = false;
                        // A message containing this code marks the login as expired and ends the
                        // retries, because the loop stops on that flag.
                        isLoginExpired = exception.Message.Contains("BAWS015002");
                    }

                    if (isConnected || isLoginExpired) break;
                }
            }
            ApplicationStatus.Instance.IsConnected = isConnected;
            ApplicationStatus.Instance.IsCredentialExpried = isLoginExpired;
        }
    }
}
