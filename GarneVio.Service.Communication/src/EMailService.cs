/*
 * Sends e-mails through the web service: forgotten-password and forgotten-key messages through an
 * installer client, ad hoc messages, and backup or restore status reports. InitService stores
 * language, timeout and credentials in static fields that the other methods read, so it must run
 * first. The threaded wrappers find the protected senders by name through reflection and run them
 * through ThreadCaller. Status reports are either sent directly or saved through
 * RetryProcessHelper. Most failures are written as event log warnings instead of being thrown, and
 * an unsupported report language falls back to EN once.
 */
using System;
using System.Collections;
using GarneVio.GarneVioWebService;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Logging;
using GarneVio.Resources;
using System.ServiceModel;
using GarneVio.KnownObjects;
using GarneVio.Client.Shared.SystemCore;


namespace GarneVio.Service.Communication
{

    public class EMailService
    {
        /// <summary>
        /// Raised only after the forgotten-password mail call returns without an exception.
        /// </summary>
        public static event Action PasswordByEMailSent;
        public static event Action KeyByEMailSent;
        public const string DefaultLanguage = "EN";

        private static string languageValue;
        private static string userNameValue;
        private static string passwordValue;
        private static int timeoutValue;
        private static string urlValue;
        /// <summary>
        /// Maps language codes to service enum values. It stays null until InitService runs.
        /// </summary>
        private static Hashtable mapLangStrToLangEnum;

        /// <summary>
        /// Can be called again at any time. It replaces every stored setting and rebuilds the map,
        /// which the EN fallback in SendEmailExWithLogs relies on.
        /// </summary>
        public static void InitService(string language, int timeout, string userName, string password, string url)
        {
            languageValue = language;
            timeoutValue = timeout;
            userNameValue = userName;
            passwordValue = password;
            urlValue = url;

            // Keys are case-sensitive, so "de" finds no entry and ends up as EN. "UK" also maps to
            // EN.
            mapLangStrToLangEnum = new Hashtable
                                       {
                                           { "DE", ClientLanguageType.DE },
                                           { DefaultLanguage, ClientLanguageType.EN },
                                           { "ES", ClientLanguageType.ES },
                                           { "FR", ClientLanguageType.FR },
                                           { "HU", ClientLanguageType.HU },
                                           { "IT", ClientLanguageType.IT },
                                           { "NL", ClientLanguageType.NL },
                                           { "PL", ClientLanguageType.PL },
                                           { "RO", ClientLanguageType.RO },
                                           { "RU", ClientLanguageType.RU },
                                           { "PT", ClientLanguageType.PT },
                                           { "DA", ClientLanguageType.DA },
                                           { "TR", ClientLanguageType.TR },
                                           { "JA", ClientLanguageType.JA },
                                           { "PTBR", ClientLanguageType.PTBR },
                                           { "VI", ClientLanguageType.VI },
                                           { "UK", ClientLanguageType.EN },
                                           { "NO", ClientLanguageType.NO }
                                       };
        }

        /// <summary>
        /// Uses the URL passed in and the installer account, not a user's credentials, so it works
        /// for a user who cannot sign in.
        /// </summary>
        public static void SendPasswordByEmail(string userName, string url)
        {
            try
            {
                using (IGarneVioServiceClient service = GetWebService(url))
                {
                    // The timeout override is scoped to this one call and ends with the using
                    // block.
                    using (TimeoutOverrideExtension.TimeoutOverride(service, timeoutValue, null))
                    {
                        service.SendEMail("ForgotPassword", userName, string.Empty);

                        // Runs inside the try block, so an exception thrown by an event handler is
                        // also logged as a send warning.
                        RaisePasswordByEMailSentEvent();
                    }
                }
            }
            catch (Exception exception)
            {
                SendMailWarning(exception);
            }
        }

        private static void SendMailWarning(Exception ex)
        {
            EventLogWriter.WriteWarning(ResourceStrings.GetString("EMAIL_SEND_FAILED"), ex, LogAction.SendEMail, LogType.ClientToServerMethodCall);
        }


        /// <summary>
        /// Like SendPasswordByEmail, but uses the admin mail call and includes the language
        /// resolved by GetLanguageType.
        /// </summary>
        public static void SendKeyByEmail(string userName, string url)
        {
            try
            {
                using (IGarneVioServiceClient service = GetWebService(url))
                {
                    using (TimeoutOverrideExtension.TimeoutOverride(service, timeoutValue, null))
                    {

                        service.SendEMailAdmin(ResellerEmailTypes.Email_ForgotEncryptionKey, GetLanguageType(), userName, string.Empty);
                        RaiseKeyByEMailSentEvent();
                    }
                }
            }
            catch (Exception exception)
            {
                SendMailWarning(exception);
            }
        }

        /// <summary>
        /// Uses the user name and password stored by InitService.
        /// </summary>
        protected static void SendEmail(string subject, string body)
        {
            SendEmail2(subject, userNameValue, passwordValue, body);
        }

        /// <summary>
        /// With sendMail true the report is sent at once through a user client. Otherwise it is
        /// handed to RetryProcessHelper to save, with empty log arrays.
        /// </summary>
        protected static void SendEmailEx(BackupReportInfo report, string user, string password, bool sendMail)
        {
            try
            {
                ClientLanguageType langType = GetLanguageType();
                if(sendMail)
                {
                    using (IGarneVioServiceClient serviceClient = GetWebService(urlValue, user, password))
                    {
                        using (TimeoutOverrideExtension.TimeoutOverride(serviceClient, timeoutValue, null))
                        {
                            serviceClient.SendStatusReportEMail(report, langType, user);
                        }
                    }
                }
                else
                {
                    RetryProcessHelper.SaveStatusReportEMail(urlValue, user, password, timeoutValue, report, langType, new string[0], new DateTime[0]);
                }
            }
            catch (Exception exception)
            {
                SendMailWarning(exception);
            }
        }

        /// <summary>
        /// Sends or saves a report together with its log lines and dates. Only the send path goes
        /// through RetryProcessHelper's send method.
        /// </summary>
        protected static void SendEmailExWithLogs(BackupReportInfo report, string user, string password, string[] backupLogMessages, DateTime[] backupLogDates, bool sendMail)
        {
            try
            {
                ClientLanguageType langType = GetLanguageType();
                try
                {
                    if (sendMail)
                    {
                        RetryProcessHelper.SendStatusReportEMail_Ex(urlValue, user, password,
                                                                    timeoutValue,
                                                                    report, langType, backupLogMessages, backupLogDates);
                    }
                    else
                    {
                        RetryProcessHelper.SaveStatusReportEMail(urlValue, user, password,
                                                                    timeoutValue,
                                                                    report, langType, backupLogMessages, backupLogDates);
                    }
                }
                catch (FaultException ex)
                {
                    //invalid language on the server
                    if (ex.Message.Contains("is not a valid value for LanguageType"))
                    {
                        //fall back to EN
                        if (!languageValue.Equals(DefaultLanguage, StringComparison.OrdinalIgnoreCase))
                        {
                            // Switches the stored language to EN for this and all later calls,
                            // then retries once. The retry cannot loop, because the language is
                            // now EN. When the language was already EN, the fault is dropped
                            // without a warning.
                            InitService(DefaultLanguage, timeoutValue, userNameValue, passwordValue, urlValue);
                            SendEmailExWithLogs(report, user, password, backupLogMessages, backupLogDates, sendMail);
                        }
                    }
                    else
                    {
                        // Other faults reach the outer catch and are logged as a warning.
                        throw;
                    }
                }
                catch (CommunicationException cex)
                {
                    SendMailWarning(cex);
                }
            }
            catch (Exception exception)
            {
                SendMailWarning(exception);
            }
        }

        protected static void SendEmail2(string subject, string user, string password, string body)
        {
            try
            {
                using (IGarneVioServiceClient service = GetWebService(urlValue, user, password))
                {
                    using (TimeoutOverrideExtension.TimeoutOverride(service, timeoutValue, null))
                    {
                        service.SendEMail(subject, user, body);
                    }
                }
            }
            catch (Exception exception)
            {
                SendMailWarning(exception);
            }
        }

        /// <summary>
        /// Each threaded wrapper finds its target by method name. Renaming a target method breaks
        /// the lookup.
        /// </summary>
        public static void SendEmailThreaded(string subject, string body)
        {
            ThreadCaller.CallThreadedMethod(null, typeof(EMailService).GetMethod("SendEmail", ThreadCaller.StaticMethodFlags), new object[] { subject, body });
        }

        public static void SendEmailThreaded(string subject, string user, string password, string body)
        {
            ThreadCaller.CallThreadedMethod(null, typeof(EMailService).GetMethod("SendEmail2", ThreadCaller.StaticMethodFlags), new object[] { subject, user, password, body });
        }

        public static void SendEmailThreaded(BackupReportInfo report, string user, string password)
        {
            // The true flag means the report is sent, not saved.
            ThreadCaller.CallThreadedMethod(null, typeof(EMailService).GetMethod("SendEmailEx", ThreadCaller.StaticMethodFlags), new object[] { report, user, password, true });
        }

        public static void SendEmailThreaded(BackupReportInfo report, string user, string password, string[] backupLogMessages, DateTime[] backupLogDates)
        {
            ThreadCaller.CallThreadedMethod(null, typeof(EMailService).GetMethod("SendEmailExWithLogs", ThreadCaller.StaticMethodFlags), new object[] { report, user, password, backupLogMessages, backupLogDates, true });
        }

        /// <summary>
        /// Calls the same target as SendBackupReportOnlyThreaded. The false flag makes both save
        /// the report instead of sending it.
        /// </summary>
        public static void SendRestoreReportOnlyThreaded(BackupReportInfo report, string user, string password, string[] restoreLogMessages, DateTime[] restoreLogDates)
        {
            ThreadCaller.CallThreadedMethod(null, typeof(EMailService).GetMethod("SendEmailExWithLogs", ThreadCaller.StaticMethodFlags), new object[] { report, user, password, restoreLogMessages, restoreLogDates,false });
        }
        
        public static void SendBackupReportOnlyThreaded(BackupReportInfo report, string user, string password, string[] backupLogMessages, DateTime[] backupLogDates)
        {
            ThreadCaller.CallThreadedMethod(null, typeof(EMailService).GetMethod("SendEmailExWithLogs", ThreadCaller.StaticMethodFlags), new object[] { report, user, password, backupLogMessages, backupLogDates,false});
        }

        private static IGarneVioServiceClient GetWebService(string url)
        {
            // A fixed installer account, used for the mails sent before a user can sign in.
            return GetWebService(url, "Installer", "<installer-password>");
        }

        private static IGarneVioServiceClient GetWebService(string url, string userName, string password)
        {
            return GarneVioServiceFactory.Instance.NewGarneVioServiceClient(url, userName, password);
        }

        private static ClientLanguageType GetLanguageType()
        {
            var langType = ClientLanguageType.EN;
            if (CommunicationService.IsServerAboveOrEqual(new [] {3, 10, 4, 1}))
            {
                // Needs the map built by InitService. Before that it is null.
                if (mapLangStrToLangEnum.Contains(languageValue))
                {
                    langType = (ClientLanguageType)mapLangStrToLangEnum[languageValue];
                }
            }
            else
            {
                if (languageValue == "NL")
                {
                    langType = ClientLanguageType.NL;
                }
            }
            return langType;
        }

        private static void RaisePasswordByEMailSentEvent()
        {
            if (PasswordByEMailSent != null)
            {
                PasswordByEMailSent.Invoke();
            }
        }

        private static void RaiseKeyByEMailSentEvent()
        {
            if (KeyByEMailSent != null)
            {
                KeyByEMailSent.Invoke();
            }
        }
    }
}
