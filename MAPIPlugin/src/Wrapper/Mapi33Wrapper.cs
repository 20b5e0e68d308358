/*
 * Sets up tracing, looks up Exchange directory data and passes internal events on to public
 * handlers. Both constructors run ClassInitialize, which fills the shared GLOBALS instance _g with
 * status, trace mode, log path, traced-function filter, the Outlook PST service, whether the
 * Exchange 2007 registry key exists, the admin account and the mail batch size. Lazy properties
 * get the domain DN from the local host name, the organization DNs under it, and the admin or
 * system mailbox DN and name through LDAP searches matched on homeMTA. Each keeps its result in a
 * field, so later reads skip the directory. All RaiseEvent overloads lead to one method that
 * traces the event through PrintLine and then calls the handler for its type.
 */
using System;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.DirectoryServices;
using Microsoft.Win32;
using System.Security.Principal;
using System.Threading;
using System.ServiceProcess;
using System.Windows.Forms;

using GarneVio.Diagnostics.Interfaces;
using GarneVio.Resources;
using GarneVio.Logging;
using MAPIPlugin.Helpers;

#pragma warning disable 1591

namespace MAPIPlugin.Wrapper
{
	public sealed partial class Mapi33Wrapper: IMapi, IDisposable
	{
		private const string TOP_OF_INFORMATION_STORE = "Top of Information Store";
		private const string ALL_PUBLIC_FOLDERS = "All Public Folders";
		private const string TOP_OF_PERSONAL_FOLDERS = "Top of Personal Folders";
		private const string COMPANY_NAME = "DalnoVan.com";
		private const string MICROSOFT_EXCHANGE_INFORMATION_STORE_NAME = "Microsoft Exchange Information Store";
		private const string REGISTRY_KEY_PATH = @"SOFTWARE\OnlineBackupClient\MAPI";
		private const string ROOT_MESSAGES_FOLDER_NAME = "<Root messages>";
        private const string NAME_FORMAT = "000-000-000";

        /// <summary>
        /// Unicode form of the Win32 profile reader: the caller passes a StringBuilder and its
        /// capacity as nSize, and the return value is the number of characters copied, not counting
        /// the terminating null.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileStringW", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        private static extern uint GetPrivateProfileString(
            [System.Runtime.InteropServices.In()]
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            string lpAppName,
            [System.Runtime.InteropServices.In()]
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            string lpKeyName,
            [System.Runtime.InteropServices.In()]
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            string lpDefault,
            [System.Runtime.InteropServices.Out()]
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            System.Text.StringBuilder lpReturnedString,
            uint nSize,
            [System.Runtime.InteropServices.In()]
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            string lpFileName
        );

        private const long MAX_FOLDER_SIZE_TO_COPY = 1706666259;
        private const uint MAX_PATH = 256;

		// The following are from Iads.h in the Windows SDK:
		private const int ADS_UF_ACCOUNTDISABLE = 2;
		private const int ADS_UF_NORMAL_ACCOUNT = 512;

        /// <summary>
        /// Shared state that ClassInitialize, PrintLine, RaiseEvent and the account lookups all
        /// read or write; it is created with the object so ClassInitialize can assign into it.
        /// </summary>
        private GLOBALS _g = new GLOBALS();
        #region Events

        public event Action_EventHandler ActionNotify;
        public event Action_EventHandler ActionSuccess;
        public event Action_EventHandler ActionFailure;
        
        public event Object_EventHandler ObjectNotify;
        public event Object_EventHandler ObjectSuccess;
        public event Object_EventHandler ObjectWarning;
        public event Object_EventHandler ObjectFailure;

        public event Trace_EventHandler TraceEvent;

        #endregion
        private Disposables _mo = new Disposables();

		/// <summary>
		/// Touches only the registry and GLOBALS, with no logon or LDAP work, so the object leaves
		/// here in NOT_INITIALIZED. TraceMode is assigned inside the condition, so LogFilePath is
		/// read only when tracing to a log file and stays unset in other modes.
		/// </summary>
		private void ClassInitialize(string exchange2007AdminAccount, bool asService, int mailBatchSize)
		{
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.HighlyVerbose, new object[] { asService }, Thread.CurrentThread.Name);

            _g.AsService = asService;

            // The object has been opened but not initialized and no logon has been made:
            _g.Status = STATUS_TYPE.NOT_INITIALIZED;
            
            // Get the output mode:
            if ((_g.TraceMode = GetTraceMode()) == TRACE_MODE.LOG_FILE) 
			    _g.LogFilePath = GetLogFilePath();
			_g.FunctionsToTrace = GetFunctionsToTrace();

            // Outlook MAPI
			_g.OutlookService = default(SERVICE);
			_g.OutlookService.Type = SERVICE_TYPE.MSPST_MS;
			// ServiceGetName reads the Type set on the line above, so these two lines must stay in
			// this order.
			_g.OutlookService.Name = ServiceGetName(_g.OutlookService.Type);

			// Detect the Exchange Server version:
			using (RegistryKey exchangeKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Exchange\v8.0"))
				_g.IsExchange2007 = (exchangeKey != null);

			// Exchange administrator account and batch setting
			_g.Exchange2007AdminAccount = exchange2007AdminAccount;
			_g.MailBatchSize = mailBatchSize;
		}

        /// <summary>
        /// Same as the three-argument constructor with asService false.
        /// </summary>
        public Mapi33Wrapper(string exchange2007AdminAccount, int mailBatchSize) : this(exchange2007AdminAccount, false, mailBatchSize)
		{
		}

		public Mapi33Wrapper(string exchange2007AdminAccount, bool asService, int mailBatchSize)
		{
			ClassInitialize(exchange2007AdminAccount, asService, mailBatchSize);
		}


		private string _exchangeServer = "";
		/// <summary>
		/// Null means the domain DN has not been looked up yet; ComputerDN fills it on first read.
		/// </summary>
		private string _computerDN = null;
		private bool _remote;
		/// <summary>
		/// Null until OrganizationDNs is first read; any array, even an empty one, counts as looked
		/// up.
		/// </summary>
		private string[] _organizationDNs;

		/// <summary>
		/// An empty string means not yet found; the Get...Info methods search again while either
		/// the DN or the name of a pair is empty.
		/// </summary>
		private string userSystemAccountDN = "";
		private string userAdminAccountDN = "";
		private string userSystemAccountName = "";
		private string userAdminAccountName = "";
		
		/// <summary>
		/// Searches the Exchange configuration container under the domain DN for organization
		/// containers and returns one DN per match, in search order. When nothing matches, the
		/// empty array is cached too, so the search is not repeated.
		/// </summary>
		private string[] OrganizationDNs 
		{
			get 
			{
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.HighlyVerbose, new string[] { }, Thread.CurrentThread.Name);
                if (_organizationDNs == null) 
				{
					string path = string.Format("LDAP://CN=Microsoft Exchange,CN=Services,CN=Configuration,{0}", ComputerDN);
					using (DirectoryEntry searchRoot = new DirectoryEntry(path))
					{
						using (DirectorySearcher searcher = new DirectorySearcher(searchRoot))
						{
							searcher.PropertiesToLoad.Add("distinguishedName");
							searcher.Filter = LDAP_MakeFilter("objectClass=msExchOrganizationContainer");
							using (SearchResultCollection results = searcher.FindAll())
							{
								_organizationDNs = new string[results.Count];
								ResultPropertyValueCollection rpvc = null;
								for (int i = 0; i < results.Count; i++)
								{
									rpvc = results[i].Properties["distinguishedName"];
									// Takes the first value of distinguishedName, the one property
									// this search asked for.
									_organizationDNs[i] = (string)rpvc[0];
								}
							}
						}
					}
				}

				return _organizationDNs;
			}
		}

        /// <summary>
        /// Every read calls GetUserAdministratorInfo, which queries LDAP only while the cached DN
        /// or name is empty; a failed lookup throws out of this getter.
        /// </summary>
        private string UserAdminAccountDN
		{
			get 
			{
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.HighlyVerbose, new string[] { }, Thread.CurrentThread.Name);
                GetUserAdministratorInfo();
				return userAdminAccountDN;
			}
		}
		
        private string UserAdminAccountName
		{
			get
			{
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.HighlyVerbose, new string[] { }, Thread.CurrentThread.Name);
                GetUserAdministratorInfo();
				return userAdminAccountName;
			}
		}

        /// <summary>
        /// Like UserAdminAccountDN, but filled by GetUserSystemAccountInfo, which matches on the
        /// local machine name.
        /// </summary>
        private string UserSystemAccountDN
		{
			get 
			{
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.HighlyVerbose, new string[] { }, Thread.CurrentThread.Name);
                GetUserSystemAccountInfo();
				return userSystemAccountDN;
			}
		}

        private string UserSystemAccountName
		{
			get
			{
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.HighlyVerbose, new string[] { }, Thread.CurrentThread.Name);
                GetUserSystemAccountInfo();
				return userSystemAccountName;
			}
		}

		private string ComputerDN
		{
			get 
			{
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.HighlyVerbose, new string[] { }, Thread.CurrentThread.Name);
                if (_computerDN == null) 
				{
					#region Get FQDN of the Exchange
					IPHostEntry LocalHost = Dns.GetHostByName("LocalHost");
					string hostName = LocalHost.HostName;

					int index = hostName.IndexOf(".");
					string domainName = hostName.Substring(index + 1);
					string path = string.Format("LDAP://{0}", domainName);

					#endregion
					using (DirectoryEntry root = new DirectoryEntry(path))
					{
						object dn = LDAP_GetProperty(root, "distinguishedName");
						_computerDN = (string)dn;

					}
				}
				return _computerDN;
			}

		}

        #region Propietes
        public string LastBackupDirectory { get { return _g.LastBackupDirectory; } }
        /// <summary>
        /// Status is a set of bit flags, so this and IsLogged test separate bits and can both be
        /// true.
        /// </summary>
        public bool IsInitialized { get { return (_g.Status & STATUS_TYPE.INITIALIZED) == STATUS_TYPE.INITIALIZED; } }
        public bool IsLogged { get { return (_g.Status & STATUS_TYPE.LOGON_SUCCEDED) == STATUS_TYPE.LOGON_SUCCEDED; } }
        #endregion 

        private Guid CLSID_MailMessage = new Guid("{0x00020D0B, 0x0000, 0x0000, {0xC0, 0x00, 0x0, 0x00, 0x0, 0x00, 0x00, 0x46}}");

        #region Initialization/destruction methods

		/// <summary>
		/// Finds user objects whose sAMAccountName equals the configured admin account and picks
		/// the first whose homeMTA contains "cn=" plus _g.Server.Name, compared in lower case. For
		/// example, server "EX01" matches a homeMTA holding "CN=EX01,". _g.Server must already be
		/// set. With no match it throws MapiException 29 and leaves the fields empty, so the next
		/// read searches again.
		/// </summary>
		private void GetUserAdministratorInfo()
		{
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.HighlyVerbose, new string[] { }, Thread.CurrentThread.Name);
            if(String.IsNullOrEmpty(userAdminAccountDN) || String.IsNullOrEmpty(userAdminAccountName))
			{
				// LDAP call 2 (synchronous):
				String path = LDAP_GetUserPath(_g.Exchange2007AdminAccount, true);
				using (DirectoryEntry searchRoot = new DirectoryEntry(path))
				{
					using (DirectorySearcher searcher = new DirectorySearcher(searchRoot))
					{
						searcher.SearchRoot = searchRoot;
						searcher.SearchScope = SearchScope.Subtree;
						searcher.PropertiesToLoad.Add("name");
						searcher.PropertiesToLoad.Add("distinguishedName");
						searcher.PropertiesToLoad.Add("homeMTA");
						searcher.Filter = LDAP_MakeFilter("objectClass=user", "sAMAccountName=" + _g.Exchange2007AdminAccount);

						using (SearchResultCollection results = searcher.FindAll())
						{
							int resultIndex = -1;
							for(int i = 0; i < results.Count; i++)
							{
								ResultPropertyValueCollection rpvc = null;
								rpvc = results[i].Properties["homeMTA"];

								// Count > 0 skips users without a homeMTA before the value is
								// indexed.
								if(rpvc.Count > 0 && rpvc[0].ToString().ToLower().IndexOf("cn=" + _g.Server.Name.ToLower()) > -1)
								{
									resultIndex = i;
									break;
								}
							}

							if(resultIndex < 0)
								throw new MapiException(29, "No '" + _g.Exchange2007AdminAccount + "' mailbox found.");

							// Retrieving the user DN & name:
							ResultPropertyValueCollection user;

							user = results[resultIndex].Properties["distinguishedName"];
							userAdminAccountDN = (string)user[0];

							user = results[resultIndex].Properties["name"];
							userAdminAccountName = (string)user[0];
						}
					}
				}
			}
		}

		/// <summary>
		/// Matches users named "SystemMailbox{...}" through the wildcard and picks the first whose
		/// homeMTA contains "CN=" plus this machine's name, ignoring case. The admin lookup matches
		/// _g.Server.Name instead. With no match it throws MapiException 3, and the empty fields
		/// make the next read search again.
		/// </summary>
		private void GetUserSystemAccountInfo()
		{
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.HighlyVerbose, new string[] { }, Thread.CurrentThread.Name);

            if(String.IsNullOrEmpty(userSystemAccountDN) || String.IsNullOrEmpty(userSystemAccountName))
			{
				// LDAP call 2 (synchronous):
				String path = LDAP_GetUserPath("SystemMailbox{}", true);
				using (DirectoryEntry searchRoot = new DirectoryEntry(path))
				{
					using (DirectorySearcher searcher = new DirectorySearcher(searchRoot))
					{
						searcher.PropertiesToLoad.Add("name");
						searcher.PropertiesToLoad.Add("distinguishedName");
						searcher.PropertiesToLoad.Add("homeMTA");
						searcher.Filter = LDAP_MakeFilter("objectClass=user", "name=SystemMailbox{*}");

						using (SearchResultCollection results = searcher.FindAll())
						{
							int resultIndex = -1;
							for(int i = 0; i < results.Count; i++)
							{
								ResultPropertyValueCollection rpvc = null;
								rpvc = results[i].Properties["homeMTA"];

								if (rpvc.Count > 0 && rpvc[0].ToString().IndexOf("CN=" + Environment.MachineName, StringComparison.OrdinalIgnoreCase) > -1)
								{
									resultIndex = i;
									break;
								}
							}

							if(resultIndex < 0)
								throw new MapiException(3, "No system mailbox found.");

							// Retrieving the user DN:
							ResultPropertyValueCollection user;

							user = results[resultIndex].Properties["distinguishedName"];
							userSystemAccountDN = (string)user[0];

							user = results[resultIndex].Properties["name"];
							userSystemAccountName = (string)user[0];
						}
					}
				}
			}
        }


        #endregion

        #region Output methods
        private void PrintLine(string text, string function)
		{
			// The outer switch rejects an unknown mode with MapiException 4 before any filtering
			// or formatting.
			switch(_g.TraceMode)
			{
			    case TRACE_MODE.NONE:
			    case TRACE_MODE.OUTPUT_WINDOW:
			    case TRACE_MODE.LOG_FILE:
			    case TRACE_MODE.EVENT_VIEWER_LOG:
			    // When FunctionsToTrace is filled, a function is traced only if its name followed
			    // by ";" appears in it, and ProcessError always passes. For example,
			    // "Logon;RaiseEvent;" lets "RaiseEvent" through and drops "Logoff".
			    case TRACE_MODE.DELEGATE_EVENT:
				    // Check at the trace level:
				    if(function != "ProcessError" && Global.IsFilled(_g.FunctionsToTrace) && _g.FunctionsToTrace.IndexOf(string.Format("{0};", function)) == -1)
					    return;

				    // Construct the text to print out:
				    string traceText = string.Format("{0} | {1,30} | {2}", Global.GetFormattedDateTime(true), Global.Truncate(function, 30), text);
    
				    // Check the trace mode:
				    switch(_g.TraceMode)
				    {
					    // With tracing off, ProcessError lines still reach Trace, so errors are
					    // written even in NONE mode.
					    case TRACE_MODE.NONE:
                            if (function != "ProcessError")
                                return;
                            // Print out to the output window:
                            Trace.WriteLine(traceText);
                            break;
					    case TRACE_MODE.OUTPUT_WINDOW:
                            // Print out to the output window:
                            Trace.WriteLine(traceText);
						    break;
					    case TRACE_MODE.LOG_FILE:
						    // Print out to a log file:
						    traceText += "\r\n";
						    // The file is opened, appended to and closed for each line, so no
						    // handle is held between calls; FileMode.Append creates the file if it
						    // is missing.
						    using(FileStream fileStream = new FileStream(_g.LogFilePath, FileMode.Append, FileAccess.Write))
						    {
							    byte[] buffer = Global.StringToByteArray(traceText);
							    fileStream.Write(buffer, 0, buffer.Length);
						    }

						    break;
					    case TRACE_MODE.EVENT_VIEWER_LOG:
						    // Print out to the event log:
						    EventLog.WriteEntry(ResellerResources.Instance.Title, traceText, EventLogEntryType.Information);
						    break;
					    case TRACE_MODE.DELEGATE_EVENT:
						    // Raise the event if there is anyone interested:
						    if(TraceEvent == null)
							    return;

						    // Handlers receive the raw text and function name, not the timestamped
						    // traceText.
						    TraceEventArgs e = new TraceEventArgs(text, function);
						    TraceEvent(this, e);
						    break;
					    default:
						    throw new MapiException(4, string.Format("Unexpected TRACE_MODE type: {0}", _g.TraceMode));
				    }
				    break;
			    default:
				    throw new MapiException(4, string.Format("Unhandled TRACE_MODE type: {0}", _g.TraceMode));
			}
        }
        /// <summary>
        /// Each short overload passes null, UNKNOWN, -1 or false for the values it lacks; the full
        /// method treats a size of -1 and a null path as absent.
        /// </summary>
        private void RaiseEvent(EVENT_TYPE type, string info)
		{
			RaiseEvent(type, info, null, OBJECT_TYPE.UNKNOWN, ACTION_TYPE.UNKNOWN, null, -1, null, false);
		}
        private void RaiseEvent(EVENT_TYPE type, string info, OBJECT_TYPE objectType, string objectName)
        {
            RaiseEvent(type, info, null, objectType, ACTION_TYPE.UNKNOWN, objectName, -1, null, false);
        }
        private void RaiseEvent(EVENT_TYPE type, string info, OBJECT_TYPE objectType, ACTION_TYPE actionType, string objectName)
		{
			RaiseEvent(type, info, null, objectType, actionType, objectName, -1, null, false);
		}
        private void RaiseEvent(EVENT_TYPE type, string info, OBJECT_TYPE objectType, ACTION_TYPE actionType, string objectName, long objectFileSize)
		{
			RaiseEvent(type, info, null, objectType, actionType, objectName, objectFileSize, null, false);
		}
        private void RaiseEvent(EVENT_TYPE type, string info, OBJECT_TYPE objectType, ACTION_TYPE actionType, string objectName, long objectFileSize, string objectFilePath)
		{
			RaiseEvent(type, info, null, objectType, actionType, objectName, objectFileSize, objectFilePath, false);
        }
        private void RaiseEvent(EVENT_TYPE type, string info, bool important)
		{
			RaiseEvent(type, info, null, OBJECT_TYPE.UNKNOWN, ACTION_TYPE.UNKNOWN, null, -1, null, important);
		}
        private void RaiseEvent(EVENT_TYPE type, string info, string details, OBJECT_TYPE objectType, ACTION_TYPE actionType)
		{
			RaiseEvent(type, info, details, objectType, actionType, null, -1, null, false);
        }
        private void RaiseEvent(EVENT_TYPE type, string info, string details, bool important)
        {
            RaiseEvent(type, info, details, OBJECT_TYPE.UNKNOWN, ACTION_TYPE.UNKNOWN, null, -1, null, important);
        }

        /// <summary>
        /// Builds a format string holding a placeholder only for each value given. For example,
        /// info "Done" and size 42 give "{0}; {1}; {4};", which becomes "ACTION_SUCCESS; Done;
        /// 42;". The line is traced under the name "RaiseEvent", so a filled FunctionsToTrace must
        /// list "RaiseEvent;" to log it. Only then is the handler for the type called.
        /// </summary>
        private void RaiseEvent(EVENT_TYPE type, string info, string details, OBJECT_TYPE objectType, ACTION_TYPE actionType, string objectName, long objectFileSize, string objectFilePath, bool important)
        {
            // Create the text in which to construct the arguments:
            string text = "{0};";

            // Check if there are any arguments:
            if(Global.IsFilled(info))
                text += " {1};";
			
            if(Global.IsFilled(details))
                text += " {2};";
            
            if(Global.IsFilled(objectName))
                text += " {3};";

            // -1 is the "no size" value, so a real size of -1 is never printed.
            if(objectFileSize != -1)
                text += " {4};";

            // The path is tested against null rather than with IsFilled, so an empty path still
            // adds a placeholder.
            if(objectFilePath != null)
                text += " {5};";

            // Trace the event:
            PrintLine(string.Format(text, type, info, details, objectName, objectFileSize, objectFilePath), "RaiseEvent");

            // Check the event type:
            switch(type)
            {
                case EVENT_TYPE.ACTION_NOTIFY:// Raise the event if there is anyone interested:
                    if(ActionNotify == null)
                        return;

                    // Only notify and failure actions pass the important flag; ACTION_SUCCESS uses
                    // the constructor without it.
                    ActionEventArgs e = new ActionEventArgs(info, details, important);
                    ActionNotify(this, e);
                    break;
                case EVENT_TYPE.ACTION_SUCCESS:
                    // Raise the event if there is anyone interested:
                    if(ActionSuccess == null)
                        return;

                    e = new ActionEventArgs(info, details);
                    ActionSuccess(this, e);
                    break;
                case EVENT_TYPE.ACTION_FAILURE:
                    // Raise the event if there is anyone interested:
                    if(ActionFailure == null)
                        return;

                    e = new ActionEventArgs(info, details, important);
                    ActionFailure(this, e);
                    break;
                case EVENT_TYPE.OBJECT_NOTIFY:
                    // Raise the event if there is anyone interested:
                    if(ObjectNotify == null)
                        return;

                    ObjectEventArgs oe;
                    // Object notifications always report ACTION_TYPE.NOTIFIED, whatever actionType
                    // was passed, and carry the mailbox display name when one is set.
                    if(_g.MailboxDisplayName != null)
                        oe = new ObjectEventArgs(info, details, objectType, ACTION_TYPE.NOTIFIED, _g.IsBackup, objectName, _g.MailboxDisplayName, important);
                    else
                        oe = new ObjectEventArgs(info, details, objectType, ACTION_TYPE.NOTIFIED, _g.IsBackup, objectName, important);

                    ObjectNotify(this, oe);
                    break;
                case EVENT_TYPE.OBJECT_SUCCESS:
                    // Raise the event if there is anyone interested:
                    if(ObjectSuccess == null)
                        return;

                    if(_g.MailboxDisplayName != null)
                        oe = new ObjectEventArgs(info, details, objectType, actionType, _g.IsBackup, objectName, objectFileSize, objectFilePath, _g.MailboxDisplayName);
                    else
                        oe = new ObjectEventArgs(info, details, objectType, actionType, _g.IsBackup, objectName, objectFileSize, objectFilePath);

                    ObjectSuccess(this, oe);
                    break;
                case EVENT_TYPE.OBJECT_WARNING:
                    // Raise the event if there is anyone interested:
                    if(ObjectWarning == null)
                        return;

                    // Warnings drop the size and path and never carry the mailbox display name.
                    oe = new ObjectEventArgs(info, details, objectType, actionType, _g.IsBackup, objectName, -1, null);
                    ObjectWarning(this, oe);
                    break;
                case EVENT_TYPE.OBJECT_FAILURE:
                    // Raise the event if there is anyone interested:
                    if (ObjectFailure == null)
                        return;

                    // Failures carry the important flag but no size, path or mailbox display name.
                    oe = new ObjectEventArgs(info, details, objectType, actionType, _g.IsBackup, objectName, important);
                    ObjectFailure(this, oe);
                    break;
                // DELEGATE_EVENT is a type that cannot be raised here (MapiException 5); any other
                // unlisted type gives MapiException 6.
                case EVENT_TYPE.DELEGATE_EVENT:
                    throw new MapiException(5, string.Format("Unexpected EVENT_TYPE type: {0}", type));
                default:
                    throw new MapiException(6, string.Format("Unhandled EVENT_TYPE type: {0}", type));

            }

        }

		#endregion

	}
}
#pragma warning restore 1591
