/*
 * Wraps the HTTP calls a backup-agent migration makes to a routing service, a management console
 * and a backup console. Each call goes through BaasRequest, and JSON replies are parsed by
 * ReadObject. A constructor resolves the management console URL from the login, logs in to get
 * session cookies, trades them for a backup console token and host, and opens a remote connection
 * whose Set-Cookie header gives the Session value used by the backup console calls that follow.
 * Migration calls to the management console instead send four login cookies plus a domain
 * controller; the first controller that answers is kept in ProvedDomainController and reused.
 * Backup plans are built on a draft whose id, returned by PlanDraft or DraftPlan, is passed to the
 * plan_drafts setters and then to CreatePlan or SavePlan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using GarneVio.Logging;
using GarneVio.Service.Business.BaasConversion.Exceptions;
using GarneVio.Service.Business.BaasConversion.JsonObjects;
using GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan;
using GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlanv4;
using GarneVio.Service.Business.BaasConversion.JsonObjects.Retention;
using GarneVio.Service.Business.BaasConversion.JsonObjects.Scheme;
using GarneVio.Service.Communication;
using Newtonsoft.Json;

namespace GarneVio.Service.Business.BaasConversion
{
	/// <summary>
	/// Both constructors make network calls, so building an instance can throw WebException;
	/// CreateNewInstance turns two status codes of the seven-argument constructor into
	/// EmailAsLoginRequiredException.
	/// </summary>
	public class BaasClient
	{
		public const string ApplicationJsonConstant = @"application/json";

		/// <summary>
		/// HTTP 423 (Locked). A login that gets it triggers activation and a second login, and
		/// CreateNewInstance reports it as a disabled user.
		/// </summary>
		private const HttpStatusCode LockedStatusCode = (HttpStatusCode)423;

		/// <summary>
		/// Value of the backup console "session" cookie, cut from the remote connection's
		/// Set-Cookie header by MakeSessionId.
		/// </summary>
		private string Session { get; set; }
		/// <summary>
		/// Host name returned by the remote connection, placed in the /api/ams/{Host}/ paths of the
		/// bplans and Host-scoped resources endpoints.
		/// </summary>
		private string Host { get; set; }

		private string BorisUri { get; set; }
		private string ManagementConsoleUri { get; set; }
		private string BackupConsoleUri { get; set; }
		private string Login { get; set; }
		private string Password { get; set; }
		private List<string> DomainControllers { get; set; }
		/// <summary>
		/// First controller that succeeded in activation or a migration status read. Once set,
		/// PostLoginRequest and GetComputerMigrationStatus use only it, and the PUT and log members
		/// require it.
		/// </summary>
		private string ProvedDomainController { get; set; }

		private int BaUserId { get; set; }
		private string SessionExpireOn { get; set; }
		private string SessionId { get; set; }
		private string UserId { get; set; }

		private int ComputerId { get; set; }
		private string ComputerName { get; set; }

		/// <summary>
		/// Only the seven-argument constructor sets this; GetComputerMigrationStatus,
		/// PutComputerMigrationStatus, SendLogsToAlnotro and GetLogs throw while it is false.
		/// </summary>
		private bool Initialized { get; set; }

		/// <summary>
		/// Last status read by GetComputerMigrationStatus or confirmed by SetMigrationStatus.
		/// </summary>
		public MigrationStatus MigrationStatus { get; set; }
		/// <summary>
		/// Public, so code outside this class can take the same lock that
		/// PutComputerMigrationStatus holds around its PUT.
		/// </summary>
		public readonly object MigrationStatusChangedLocker = new object();

		/// <summary>
		/// The steps must run in this order because each needs a value from the one before: routing
		/// gives ManagementConsoleUri, login gives the cookies, the backup console lookup sends
		/// those cookies, and the remote connection sends its token.
		/// </summary>
		public BaasClient(string borisUri, string login, string password, int baUserId,
			 List<string> domainControllers, int computerId, string computerName)
		{
			BorisUri = borisUri;
			Login = login;
			Password = password;
			BaUserId = baUserId;
			ComputerId = computerId;
			ComputerName = computerName;
			DomainControllers = domainControllers;

			AccountRouting accountRouting = GetAccountRouting(login);
			ManagementConsoleUri = accountRouting.ServerUrl;

			// Falls back to activation and a second login when the first login answers 423.
			CookieCollection cookieCollection = PostActivateOrLoginRequest(BaUserId, login, password, domainControllers);
			// GetCookieValue throws ApplicationException if any of these three cookies is missing,
			// which aborts construction.
			UserId = GetCookieValue("session_user", cookieCollection);
			SessionId = GetCookieValue("session_id", cookieCollection);
			SessionExpireOn = GetCookieValue("session_expire_on", cookieCollection);

			BackupConsoleResponse backupConsoleResponse = GetBackupConsoleRequest();
			string accessToken = backupConsoleResponse.Token;
			BackupConsoleUri = backupConsoleResponse.Host;

			// Also sets Host as a side effect.
			Session = PostRemoteConnection(accessToken);

			// Set last, so it is true only if every call above returned.
			Initialized = true;
		}

		/// <summary>
		/// Same sequence, but login goes through /api/1/login with no domain controller, and
		/// DomainControllers, ComputerId, ComputerName and Initialized are left unset.
		/// </summary>
		public BaasClient(string borisUri, string login, string password)
		{
			BorisUri = borisUri;
			Login = login;
			Password = password;

			AccountRouting accountRouting = GetAccountRouting(login);
			ManagementConsoleUri = accountRouting.ServerUrl;

			CookieCollection cookieCollection = GetPostLoginCookieCollection(Login, password);
			UserId = GetCookieValue("session_user", cookieCollection);
			SessionId = GetCookieValue("session_id", cookieCollection);
			SessionExpireOn = GetCookieValue("session_expire_on", cookieCollection);

			BackupConsoleResponse backupConsoleResponse = GetBackupConsoleRequest();
			string accessToken = backupConsoleResponse.Token;
			BackupConsoleUri = backupConsoleResponse.Host;

			Session = PostRemoteConnection(accessToken);
		}

		public CookieCollection GetPostLoginCookieCollection(string login, string password)
		{
			return PostLoginRequestOld(login, password);
		}

		/// <summary>
		/// Posts the credentials as JSON with a "username" cookie and returns the cookies of the
		/// reply; a non-success status surfaces as WebException from GetResponse.
		/// </summary>
		public CookieCollection PostLoginRequestOld(string username, string password)
		{
			string url = String.Format(@"{0}/api/1/login", ManagementConsoleUri);

			var request = new BaasRequest(url, @"POST", "*/*");
			request.AddCookie("username", username);

			var loginData = new PostLoginJson(username, password);
			request.WriteData(loginData.ToString());

			using (var response = (HttpWebResponse)request.GetResponse())
			{
				return response.Cookies;
			}
		}

		/// <summary>
		/// Only a 423 reply to the first login leads to activation. Any other WebException, or one
		/// without a response, is rethrown, and the second login is not caught, so its failure
		/// propagates.
		/// </summary>
		public CookieCollection PostActivateOrLoginRequest(int userId, string username, string password,
			List<string> domainControllers)
		{
			try
			{
				return PostLoginRequest(username, password);
			}
			catch (WebException e)
			{
				var httpWebResponse = e.Response as HttpWebResponse;
				if (httpWebResponse != null && httpWebResponse.StatusCode == LockedStatusCode)
				{
					// Closes the error response before issuing new requests so its connection is
					// released.
					httpWebResponse.Close();
					PostActivateRequest(userId, username, password);
					return PostLoginRequest(username, password);
				}
				else throw;
			}
		}

		/// <summary>
		/// Tries the controllers in list order, records the first that succeeds and returns. Only
		/// WebException is caught; if every controller fails, the last one is rethrown. An empty
		/// list returns without a request.
		/// </summary>
		public void PostActivateRequest(int userId, string username, string password)
		{
			Exception exReceived = null;

			foreach (var domainController in DomainControllers)
			{
				try
				{
					PostActivateRequest(userId, username, password, domainController);
					ProvedDomainController = domainController;
					return;
				}
				catch (WebException e)
				{
					RetryProcessHelper.LogMessage("Failed to activate user: " + domainController);
					RetryProcessHelper.LogMessage(e.Message);
					exReceived = e;
				}
			}

			if (exReceived != null)
			{
				throw exReceived;
			}
		}

		/// <summary>
		/// external_id carries the user id and dc the controller. The reply is disposed unread, so
		/// only the status code matters.
		/// </summary>
		private void PostActivateRequest(int userId, string username, string password, string domainController)
		{
			string url = String.Format(@"{0}/migration/backupagent/actions/activate?external_id={1}&dc={2}",
							ManagementConsoleUri, userId, domainController);

			var request = new BaasRequest(url, @"POST", "*/*");
			request.AddCookie("username", username);

			var loginData = new PostLoginJson(username, password);
			request.WriteData(loginData.ToString());

			using (request.GetResponse())
			{
			}
		}

		/// <summary>
		/// Maps 401 to "does not exist or inactive" and 423 to "disabled", both as
		/// EmailAsLoginRequiredException, and rethrows every other WebException unchanged.
		/// </summary>
		public static BaasClient CreateNewInstance(string borisUri, string username, string password, int baUserId,
			List<string> domainControllers, int computerId, string computerName)
		{
			try
			{
				return new BaasClient(borisUri, username, password, baUserId, domainControllers, computerId, computerName);
			}
			catch (WebException webException)
			{
				var response = webException.Response as HttpWebResponse;
				if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
				{
					throw new EmailAsLoginRequiredException(String.Format("User {0} does not exist or inactive", username));
				}
				// ReSharper disable once InvertIf
				if (response != null && response.StatusCode == LockedStatusCode)
				{
					throw new EmailAsLoginRequiredException(String.Format("User {0} is disabled", username));
				}
				throw;
			}
		}

		/// <summary>
		/// Looks up the account on BorisUri with the URL-encoded login; any WebException is wrapped
		/// in GetAccountRoutingFailed with the original as inner exception.
		/// </summary>
		private AccountRouting GetAccountRouting(string userName)
		{
			string url = String.Format(@"{0}/api/1/accounts/?login={1}", BorisUri, HttpUtility.UrlEncode(userName));

			var request = new BaasRequest(url, @"GET", ApplicationJsonConstant);
			request.AddHeader(@"X-Requested-With", "XMLHttpRequest");

			try
			{
				return ReadObject<AccountRouting>(request.GetResponse());
			}
			catch (WebException we)
			{
				throw new GetAccountRoutingFailed("Get account routing failed " + we.Message, we);
			}
		}

		/// <summary>
		/// Authenticates with HTTP Basic from the stored Login and Password: "login:password" is
		/// encoded as ISO-8859-1 bytes, then Base64, so "a:b" becomes "YTpi".
		/// </summary>
		public List<TcpEndpoint> GetTcpEndpoints()
		{
			string url = string.Format(@"{0}/api/1/users/self/hosts", ManagementConsoleUri);

			var request = new BaasRequest(url, @"POST", "*/*");
			string concatenatedString = string.Format(@"{0}:{1}", Login, Password);
			string base64String = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(concatenatedString));
			request.AddHeader("Authorization", "Basic " + base64String);

			var endpointsJson = ReadObject<TcpEndpoint[]>(request.GetResponse());

			return endpointsJson.ToList();
		}

		/// <summary>
		/// Reads the whole body as text and deserializes it with Json.NET; a body of JSON null
		/// gives default(T), and a null stream throws NullReferenceException.
		/// </summary>
		private T ReadObject<T>(WebResponse webResponse)
		{
			T baasData;

			// ReSharper disable once AssignNullToNotNullAttribute
			using (Stream stream = webResponse.GetResponseStream())
			{
				if (stream == null)
				{
					throw new NullReferenceException("Stream is null");
				}

				using (var streamReader = new StreamReader(stream))
				{
					string pageContent = streamReader.ReadToEnd();
					baasData = JsonConvert.DeserializeObject<T>(pageContent);
				}
			}

			return baasData;
		}

		/// <summary>
		/// With a taskId the POST updates that plan, otherwise it creates one. Any failure is
		/// rethrown as ApplicationException naming the plan, with the original kept as inner
		/// exception.
		/// </summary>
		public void CreateTask(PostBackupPlanJson postBackupPlanJson, string taskId = null)
		{
			try
			{
				PostCreateUpdatePlanRequest(Session, postBackupPlanJson, taskId);
			}
			catch (Exception e)
			{
				throw new ApplicationException(string.Format("Failed to create backup plan: taskname: {0}\nInner: {1}",
					postBackupPlanJson.Data.Name, e.Message), e);
			}
		}

		public BackupPlanList GetBackupPlanList()
		{
			// Older plan listing scoped to the remote connection's Host.
			string url = String.Format(@"{0}/api/ams/{1}/bplans", BackupConsoleUri, Host);
			var request = new BaasRequest(url, @"GET", ApplicationJsonConstant);
			request.AddCookie("session", Session);

			WebResponse webResponse = request.GetResponse();
			return ReadObject<BackupPlanList>(webResponse);
		}

		public void DeleteTask(string taskId)
		{
			// The wait=30 query value is passed to the server, and the reply is closed unread.
			string url = String.Format(@"{0}/api/ams/{1}/bplans/{2}?wait=30", BackupConsoleUri, Host, taskId);
			var request = new BaasRequest(url, @"DELETE", ApplicationJsonConstant);
			request.AddCookie("session", Session);

			var webResponse = request.GetResponse();
			webResponse.Close();
		}

		/// <summary>
		/// Plan endpoint without Host; an empty JSON object is sent as the DELETE body.
		/// </summary>
		public void DeletePluginTask(string planId)
		{
			string url = String.Format(@"{0}/api/ams/backup/plans/{1}", BackupConsoleUri, planId);
			var request = new BaasRequest(url, @"DELETE", ApplicationJsonConstant);
			request.AddCookie("session", Session);
			request.WriteData("{}");

			var webResponse = request.GetResponse();
			webResponse.Close();
		}

		/// <summary>
		/// Sends the four login cookies; the reply supplies the access token and the backup console
		/// host.
		/// </summary>
		private BackupConsoleResponse GetBackupConsoleRequest()
		{
			string url = String.Format(@"{0}/api/1/groups/self/backupconsole", ManagementConsoleUri);
			var request = new BaasRequest(url, @"GET", "*/*");

			request.AddCookie("session_expire_on", SessionExpireOn);
			request.AddCookie("session_id", SessionId);
			request.AddCookie("session_user", UserId);
			request.AddCookie("username", Login);

			return ReadObject<BackupConsoleResponse>(request.GetResponse());
		}

		/// <summary>
		/// ReadObject consumes the body to get Host before the Set-Cookie header is read; both come
		/// from the same reply.
		/// </summary>
		private string PostRemoteConnection(string accessToken)
		{
			string url = String.Format(@"{0}/api/remote_connection", BackupConsoleUri);
			var remoteConnectionJson = new PostRemoteConnectionJson(accessToken);

			var request = new BaasRequest(url, @"POST", ApplicationJsonConstant);
			request.WriteData(remoteConnectionJson.ToString());
			WebResponse webResponse = request.GetResponse();
			RemoteConnectionResult remoteConnectionResult = ReadObject<RemoteConnectionResult>(webResponse);
			Host = remoteConnectionResult.HostName;

			// Only the raw header text is used, so MakeSessionId keeps what precedes the first ';'
			// in it.
			string cookie = webResponse.Headers["Set-Cookie"];
			return MakeSessionId(cookie);
		}

		/// <summary>
		/// An empty or null taskId posts to the plan collection; otherwise the id is appended, e.g.
		/// ".../bplans" plus "42" gives ".../bplans/42".
		/// </summary>
		private void PostCreateUpdatePlanRequest(string session, PostBackupPlanJson postBackupPlan, string taskId = null)
		{
			string url = String.Format(@"{0}/api/ams/{1}/bplans", BackupConsoleUri, Host);

			if (!string.IsNullOrEmpty(taskId))
			{
				url = string.Format(@"{0}/{1}", url, taskId);
			}

			var request = new BaasRequest(url, @"POST", ApplicationJsonConstant);
			request.AddCookie("session", session);
			request.WriteData(postBackupPlan.ToString());

			using (request.GetResponse())
			{
			}
		}

		/// <summary>
		/// With a proved controller only that one is tried, with no fallback. Otherwise each
		/// controller is tried in order, but unlike activation the working one is not recorded. If
		/// all fail the last WebException is rethrown; an empty list ends in ApplicationException.
		/// </summary>
		public CookieCollection PostLoginRequest(string username, string password)
		{
			Exception exReceived = null;
			if (!string.IsNullOrEmpty(ProvedDomainController))
			{
				return PostLoginRequest(username, password, ProvedDomainController);
			}
			foreach (string domainController in DomainControllers)
			{
				try
				{
					return PostLoginRequest(username, password, domainController);
				}
				catch (WebException e)
				{
					RetryProcessHelper.LogMessage("Failed to activate user: " + domainController);
					RetryProcessHelper.LogMessage(e.Message);
					exReceived = e;
				}
			}

			if (exReceived != null)
			{
				throw exReceived;
			}

			throw new ApplicationException("Failed to PostLoginRequest");
		}

		/// <summary>
		/// Same body and cookie as PostLoginRequestOld, sent to the migration login with the
		/// controller in the dc query value.
		/// </summary>
		public CookieCollection PostLoginRequest(string username, string password, string domainController)
		{
			string url = String.Format(@"{0}/migration/backupagent/login?dc={1}", ManagementConsoleUri, domainController);

			var request = new BaasRequest(url, @"POST", "*/*");
			request.AddCookie("username", username);

			var loginData = new PostLoginJson(username, password);
			request.WriteData(loginData.ToString());

			using (var response = (HttpWebResponse)request.GetResponse())
			{
				return response.Cookies;
			}
		}

		/// <summary>
		/// Same pattern as PostLoginRequest, except the controller that answers is recorded.
		/// Because the proved controller is taken first, a later failure there is not retried on
		/// the others.
		/// </summary>
		public ComputerMigrationInfo GetComputerMigrationStatus()
		{
			Exception exReceived = null;

			if (!string.IsNullOrEmpty(ProvedDomainController))
			{
				return GetComputerMigrationStatus(ProvedDomainController);
			}

			foreach (string domainController in DomainControllers)
			{
				try
				{
					ComputerMigrationInfo computerMigrationInfo = GetComputerMigrationStatus(domainController);
					ProvedDomainController = domainController;
					return computerMigrationInfo;
				}
				catch (WebException e)
				{
					RetryProcessHelper.LogMessage("Failed to GetComputerMigrationStatus: " + domainController);
					RetryProcessHelper.LogMessage(e.Message);
					exReceived = e;
				}
			}

			if (exReceived != null)
			{
				throw exReceived;
			}

			throw new ApplicationException(string.Format("Failed to GetComputerMigrationStatus ({0})",
				 string.Join(", ", DomainControllers)));
		}

		/// <summary>
		/// Requires Initialized and a non-empty controller, then reads the machine record for
		/// ComputerId with the four login cookies.
		/// </summary>
		private ComputerMigrationInfo GetComputerMigrationStatus(string domainController)
		{
			if (!Initialized)
			{
				throw new ApplicationException("Baas client is not initialized");
			}

			if (String.IsNullOrEmpty(domainController))
			{
				throw new ApplicationException("Domain domain controller is null or empty");
			}

			string url = String.Format(@"{0}/migration/backupagent/machines/?dc={1}&external_id={2}",
				ManagementConsoleUri, domainController, ComputerId);
			var request = new BaasRequest(url, @"GET", "*/*");

			request.AddCookie("session_expire_on", SessionExpireOn);
			request.AddCookie("session_id", SessionId);
			request.AddCookie("session_user", UserId);
			request.AddCookie("username", Login);
			ComputerMigrationInfo computerMigrationInfo;
			using (WebResponse webResponse = request.GetResponse())
			{
				computerMigrationInfo = ReadObject<ComputerMigrationInfo>(webResponse);
			}

			// Casting an int to an enum does no range check, so any number the server sends is
			// stored.
			MigrationStatus = (MigrationStatus)computerMigrationInfo.MigrationStatus;
			return computerMigrationInfo;
		}

		/// <summary>
		/// Writes the status, reads it back and throws if they differ. The PUT needs
		/// ProvedDomainController, so a status read or activation must have succeeded first.
		/// </summary>
		public void SetMigrationStatus(MigrationStatus migrationStatus)
		{
			PutComputerMigrationStatus((int)migrationStatus);

			ComputerMigrationInfo computerMigrationInfo = GetComputerMigrationStatus();
			if (computerMigrationInfo.MigrationStatus != (int)migrationStatus)
			{
				throw new ApplicationException("Status was not set to " + migrationStatus);
			}

			MigrationStatus = migrationStatus;
		}

		/// <summary>
		/// Catches every exception and only logs its message and stack trace, so callers cannot
		/// tell the status was not set.
		/// </summary>
		public void SetMigrationStatusErrorSafe(MigrationStatus migrationStatus)
		{
			try
			{
				SetMigrationStatus(migrationStatus);
			}
			catch (Exception e)
			{
				RetryProcessHelper.LogMessage(string.Format("Failed to set migration status to '{0}'", migrationStatus));
				RetryProcessHelper.LogMessage(e.Message);
				RetryProcessHelper.LogMessage(e.StackTrace);
			}
		}

		/// <summary>
		/// Holds MigrationStatusChangedLocker for the checks and the PUT; the body carries the
		/// status and ComputerName.
		/// </summary>
		public void PutComputerMigrationStatus(int migrationStatus)
		{
			lock (MigrationStatusChangedLocker)
			{
				if (!Initialized)
				{
					throw new ApplicationException("Baas client is not initialized");
				}

				if (String.IsNullOrEmpty(ProvedDomainController))
				{
					throw new ApplicationException("ProvedDomainController was not initialized");
				}

				string url = String.Format(@"{0}/migration/backupagent/machines/?dc={1}&external_id={2}", ManagementConsoleUri,
													ProvedDomainController, ComputerId);
				var request = new BaasRequest(url, @"PUT", "*/*");

				request.AddCookie("session_expire_on", SessionExpireOn);
				request.AddCookie("session_id", SessionId);
				request.AddCookie("session_user", UserId);
				request.AddCookie("username", Login);

				var computerMigrationInfo = new ComputerMigrationInfo { MigrationStatus = migrationStatus, Name = ComputerName };
				request.WriteData(computerMigrationInfo.ToString());

				using (request.GetResponse())
				{
				}
			}
		}

		/// <summary>
		/// Uses the same URL and cookies as the status PUT, with an AlnotroLogEntity body, and does
		/// not take the lock. The Initialized and controller checks run before the null check, so
		/// null logs still throw on an unready client.
		/// </summary>
		public void SendLogsToAlnotro(StringBuilder logs)
		{
			if (!Initialized)
			{
				throw new ApplicationException("Baas client is not initialized");
			}

			if (String.IsNullOrEmpty(ProvedDomainController))
			{
				throw new ApplicationException("Proved domain controller was not found");
			}

			string url = String.Format(@"{0}/migration/backupagent/machines/?dc={1}&external_id={2}", ManagementConsoleUri,
				ProvedDomainController, ComputerId);

			var request = new BaasRequest(url, @"PUT", "*/*");

			request.AddCookie("session_expire_on", SessionExpireOn);
			request.AddCookie("session_id", SessionId);
			request.AddCookie("session_user", UserId);
			request.AddCookie("username", Login);

			if (logs != null)
			{
				var alnotro = new AlnotroLogEntity(logs.ToString());
				request.WriteData(alnotro.ToString());

				using (request.GetResponse())
				{
				}
			}
			else
			{
				LoggerService.LogWarning(@"Log is null");
			}
		}

		/// <summary>
		/// Same checks and cookies as SendLogsToAlnotro, then GETs the machine record and disposes
		/// the reply unread.
		/// </summary>
		public void GetLogs(string logInfo)
		{
			if (!Initialized)
			{
				throw new ApplicationException("Baas client is not initialized");
			}

			if (String.IsNullOrEmpty(ProvedDomainController))
			{
				throw new ApplicationException("Proved domain controller was not found");
			}

			string url = String.Format(@"{0}/migration/backupagent/machines/?dc={1}&external_id={2}", ManagementConsoleUri,
				ProvedDomainController, ComputerId);

			var request = new BaasRequest(url, @"GET", "*/*");

			request.AddCookie("session_expire_on", SessionExpireOn);
			request.AddCookie("session_id", SessionId);
			request.AddCookie("session_user", UserId);
			request.AddCookie("username", Login);

			using (request.GetResponse())
			{
			}
		}

		/// <summary>
		/// Scans the whole collection, so if a name appears twice the last match wins; a missing
		/// name throws ApplicationException.
		/// </summary>
		private static string GetCookieValue(string cookieName, CookieCollection cookieCollection)
		{
			Cookie namedCookie = null;
			foreach (Cookie cookie in cookieCollection)
			{
				if (cookie.Name == cookieName)
				{
					namedCookie = cookie;
				}
			}
			if (namedCookie == null)
			{
				throw new ApplicationException(string.Format("Cookie {0} not found", cookieName));
			}
			return namedCookie.Value;
		}

		/// <summary>
		/// Keeps the text before the first ';' and removes "session=" from it, e.g.
		/// "session=abc123; Path=/" gives "abc123". With no ';' IndexOf returns -1 and Remove
		/// throws, and a null header throws too; both are rewrapped as ApplicationException.
		/// </summary>
		public static string MakeSessionId(string setcookie)
		{
			string session;
			try
			{
				int ind = setcookie.IndexOf(';');
				session = setcookie.Remove(ind).Replace(@"session=", String.Empty);
			}
			catch (Exception e)
			{
				throw new ApplicationException(String.Format("Failed to read access token from {0}. \nInner: {1} ", setcookie, e.Message));
			}
			return session;
		}

		/// <summary>
		/// Posts addResource when active is true and removeResource otherwise, with
		/// computerResourceId as the only data item and a wait of 20.
		/// </summary>
		internal void SetTaskState(JsonObjects.BackupPlan.BackupPlan.Datum datum, bool active, string computerResourceId)
		{
			string url = String.Format(@"/api/ams/{0}/bplans/{1}", Host, datum.Id);
			url = string.Format(@"{0}{1}", BackupConsoleUri, url);

			var request = new BaasRequest(url, @"POST", "*/*");
			request.AddCookie("session", Session);

			string methodName = active ? "addResource" : "removeResource";

			var activation = new BackupPlanActivation
			{
				Action = methodName,
				Wait = 20,
				Data = new[] { computerResourceId }
			};



			request.WriteData(activation.ToString());

			using (request.GetResponse())
			{
			}
		}

		/// <summary>
		/// Host-scoped resource tree, requested with recursive=5.
		/// </summary>
		public GetResourcesJson GetResources()
		{
			string url = String.Format(@"/api/ams/{0}/resources?recursive=5", Host);
			url = string.Format(@"{0}{1}", BackupConsoleUri, url);
			var request = new BaasRequest(url, @"GET", "*/*");
			request.AddCookie("session", Session);

			WebResponse webResponse = request.GetResponse();
			return ReadObject<GetResourcesJson>(webResponse);
		}

		/// <summary>
		/// Polls until an entry whose Title equals computerName exactly appears. Every failure,
		/// including "not found", counts; the 100th is rethrown. With 20-second pauses after
		/// failures 1 to 99, sleeping totals up to 1980 seconds.
		/// </summary>
		public GetResourcesWithPluginsJson GetResourcesWithPluginsWithRetry(string computerName)
		{
			DatumV4 datum = null;
			int i = 0;
			GetResourcesWithPluginsJson resources = null;
			while (datum == null)
			{
				try
				{
					resources = GetResourcesWithPlugins();
					datum = resources.Data.FirstOrDefault(candidate => candidate.Title == computerName);
					if (datum == null)
					{
						throw new ApplicationException("GetResourcesWithPluginsWithRetry not found for computer: " + computerName);
					}
				}
				catch (Exception ex)
				{
					i++;
					if (i >= 100)
					{
						throw;
					}
					RetryProcessHelper.LogMessage(ex.Message);
					RetryProcessHelper.LogMessage("Going to retry");
					Thread.Sleep(20 * 1000);
				}

			}
			return resources;
		}

		/// <summary>
		/// Same recursive=5 listing as GetResources, but without the Host segment and parsed as the
		/// plugin-aware type.
		/// </summary>
		private GetResourcesWithPluginsJson GetResourcesWithPlugins()
		{
			string url = String.Format(@"{0}/api/ams/resources?recursive=5", BackupConsoleUri);
			var request = new BaasRequest(url, @"GET", ApplicationJsonConstant);
			request.AddCookie("session", Session);

			WebResponse webResponse = request.GetResponse();
			return ReadObject<GetResourcesWithPluginsJson>(webResponse);
		}

		/// <summary>
		/// One call plus up to six retries one second apart while Data is empty; the i &gt; 5 break
		/// comes after the sixth retry. The last result is returned even if still empty.
		/// </summary>
		public ResourcesList GetComputerResourcesWithRetry(string computerId, string uriSuffix,
			string username = null, string password = null)
		{

			ResourcesList resources = GetResources(computerId, uriSuffix, username, password);

			int i = 0;
			while (resources.Data.Length == 0)
			{
				Thread.Sleep(1000);
				resources = GetResources(computerId, uriSuffix, username, password);
				i++;
				if (i > 5)
				{
					break;
				}

			}
			return resources;
		}

		/// <summary>
		/// Obscured is null when no username is given and false otherwise; the reply is closed
		/// after parsing.
		/// </summary>
		public ResourcesList GetResources(string parentId, string uriSuffix, string username = null,
			string password = null)
		{
			string url = String.Format(@"{0}/api/ams/resources/machines/{1}/{2}", BackupConsoleUri, parentId, uriSuffix);
			var request = new BaasRequest(url, @"POST", ApplicationJsonConstant);
			request.AddCookie("session", Session);
			var networkCredentials = new NetworkCredentials
			{
				UserName = username,
				Password = password,
				Obscured = string.IsNullOrEmpty(username) ? null : (bool?)false
			};
			request.WriteData(networkCredentials.ToString());
			WebResponse webResponse = request.GetResponse();
			var resources = ReadObject<ResourcesList>(webResponse);
			webResponse.Close();
			return resources;
		}

		public GetResourcesWithPluginsJson GetExchangeResources(string exchangeId)
		{
			// The exchange id is URL-encoded because it goes into the path.
			string url = String.Format(@"{0}/api/ams/resources/{1}/children", BackupConsoleUri, HttpUtility.UrlEncode(exchangeId));
			var request = new BaasRequest(url, @"GET", ApplicationJsonConstant);
			request.AddCookie("session", Session);

			WebResponse webResponse = request.GetResponse();
			return ReadObject<GetResourcesWithPluginsJson>(webResponse);
		}

		/// <summary>
		/// Creates a draft from an empty body and returns its DraftID, which the plan_drafts
		/// setters and CreatePlan or SavePlan take as planId.
		/// </summary>
		public string PlanDraft()
		{
			string url = String.Format(@"{0}/api/ams/backup/plan_drafts", BackupConsoleUri);
			var request = new BaasRequest(url, @"POST", ApplicationJsonConstant);
			request.AddCookie("session", Session);
			request.WriteData("{}");

			WebResponse webResponse = request.GetResponse();
			var planDraftJson = ReadObject<PlanDraftResponse>(webResponse);
			webResponse.Close();
			return planDraftJson.DraftID;
		}

		/// <summary>
		/// Sets the draft's source type and the resource ids it covers.
		/// </summary>
		public void SetPlanSource(string planId, string sourceType, string[] resources)
		{
			string url = string.Format(@"{0}/api/ams/backup/plan_drafts/{1}/source", BackupConsoleUri, planId);
			var request = new BaasRequest(url, @"PUT", ApplicationJsonConstant);
			request.AddCookie("session", Session);

			var planDraft = new PlanDraft { SourceType = sourceType, ResourcesIds = resources };
			request.WriteData(planDraft.ToString());

			WebResponse webResponse = request.GetResponse();
			webResponse.Close();
		}

		public void SetPlanName(string planName, string planId)
		{
			string url = string.Format(@"{0}/api/ams/backup/plan_drafts/{1}/parameters", BackupConsoleUri, planId);
			var request = new BaasRequest(url, @"PUT", ApplicationJsonConstant);
			request.AddCookie("session", Session);

			var planNameObject = new PlanNameObject { PlanName = planName };

			request.WriteData(planNameObject.ToString());
			using (request.GetResponse())
			{
			}

		}

		/// <summary>
		/// Posts the draft id to create_plan and returns the parsed Plan.
		/// </summary>
		public Plan CreatePlan(string planId)
		{
			string url = string.Format(@"{0}/api/ams/backup/plan_drafts_operations/create_plan", BackupConsoleUri);
			var request = new BaasRequest(url, @"POST", ApplicationJsonConstant);
			request.AddCookie("session", Session);
			request.WriteData(new CreatePlanObject { DraftId = planId }.ToString());

			using (WebResponse webResponse = request.GetResponse())
			{
				return ReadObject<Plan>(webResponse);
			}
		}

		/// <summary>
		/// Same body as CreatePlan, sent to save_plan; the reply is disposed unread.
		/// </summary>
		public void SavePlan(string planId)
		{
			string url = string.Format(@"{0}/api/ams/backup/plan_drafts_operations/save_plan", BackupConsoleUri);
			var request = new BaasRequest(url, @"POST", ApplicationJsonConstant);
			request.AddCookie("session", Session);
			request.WriteData(new CreatePlanObject { DraftId = planId }.ToString());
			using (request.GetResponse())
			{
			}
		}

		/// <summary>
		/// Same endpoint as PlanDraft, but posts a plan id instead of an empty object and returns
		/// the whole draft reply.
		/// </summary>
		public PlanDraftResponse DraftPlan(string planId)
		{
			string url = string.Format(@"{0}/api/ams/backup/plan_drafts", BackupConsoleUri);
			var request = new BaasRequest(url, @"POST", ApplicationJsonConstant);
			request.AddCookie("session", Session);
			request.WriteData(new PlanIdInput { PlanId = planId }.ToString());

			using (WebResponse webResponse = request.GetResponse())
			{
				return ReadObject<PlanDraftResponse>(webResponse);
			}
		}

		/// <summary>
		/// Same request as GetPlan.
		/// </summary>
		public BackupPlanV4 GetPlanDrafts(string planId)
		{
			string url = string.Format(@"{0}/api/ams/backup/plan_drafts/{1}", BackupConsoleUri, planId);
			var request = new BaasRequest(url, @"GET", ApplicationJsonConstant);
			request.AddCookie("session", Session);

			using (WebResponse webResponse = request.GetResponse())
			{
				return ReadObject<BackupPlanV4>(webResponse);
			}
		}

		/// <summary>
		/// A value of 0 gives keepForever. Any other value gives cleanupByTime with one rule for
		/// all backup sets, e.g. 30 becomes a 30-day period. Negative values are sent unchanged.
		/// </summary>
		public void SetTaskRetentionValue(string planId, int retentionValue)
		{
			string url = string.Format(@"{0}/api/ams/backup/plan_drafts/{1}/retention", BackupConsoleUri, planId);
			var request = new BaasRequest(url, @"PUT", ApplicationJsonConstant);
			request.AddCookie("session", Session);

			var retention = new RetentionJson();
			if (retentionValue == 0)
			{
				retention.Type = @"keepForever";
			}
			else
			{
				retention.Type = @"cleanupByTime";

				Period period = new Period { Type = @"days", Value = retentionValue };
				var timeEntity = new Time { BackupSet = @"all", Period = period };
				retention.Time = new[] { timeEntity };
			}
			request.WriteData(retention.ToString());

			using (request.GetResponse())
			{
			}

		}

		/// <summary>
		/// A null or empty path selects cloud storage; otherwise local_folder with that path.
		/// </summary>
		public void SetStorageType(string planId, string localBackupPath)
		{
			string url = string.Format(@"{0}/api/ams/backup/plan_drafts/{1}/location", BackupConsoleUri, planId);
			var request = new BaasRequest(url, @"PUT", ApplicationJsonConstant);
			request.AddCookie("session", Session);

			string type = string.IsNullOrEmpty(localBackupPath) ? @"cloud" : @"local_folder";
			var location = new LocationJson { Type = type, Path = localBackupPath };

			request.WriteData(location.ToString());

			using (request.GetResponse())
			{
			}
		}

		public void SetScheduleScheme(string planId, SchemeJson schemeJson)
		{
			string url = string.Format(@"{0}/api/ams/backup/plan_drafts/{1}/scheme", BackupConsoleUri, planId);
			var request = new BaasRequest(url, @"PUT", ApplicationJsonConstant);
			request.AddCookie("session", Session);

			request.WriteData(schemeJson.ToString());

			using (request.GetResponse())
			{
			}
		}

		/// <summary>
		/// The address is the lower-cased instance name, so a null instanceName throws before any
		/// request. The user name gets the prefix "SQL_AUTH#", e.g. "sa" becomes "SQL_AUTH#sa".
		/// </summary>
		public void SetCredentials(string resourceId, string instanceName, string username, string password)
		{
			string url = string.Format(@"{0}/api/ams/user_profiles/system/credentials?machineId={1}", BackupConsoleUri, HttpUtility.UrlEncode(resourceId));
			var request = new BaasRequest(url, @"POST", ApplicationJsonConstant);
			request.AddCookie("session", Session);
			var sqlCredentialsJson = new SqlCredentialsJson
			{
				Address = instanceName.ToLower(),
				Category = @"ms_sql",
				MachineId = resourceId,
				UserName = string.Format(@"{0}#{1}", @"SQL_AUTH", username),
				Password = password
			};
			request.WriteData(sqlCredentialsJson.ToString());

			using (request.GetResponse())
			{
			}
		}

		/// <summary>
		/// Stores share credentials on the current profile, with resourceId as the address and
		/// Obscured set to false.
		/// </summary>
		public void PostNetworkSharedResourcesCredentials(string resourceId, string username, string password)
		{
			string url = string.Format(@"{0}/api/ams/user_profiles/current/credentials", BackupConsoleUri);
			var request = new BaasRequest(url, @"POST", ApplicationJsonConstant);
			request.AddCookie("session", Session);
			var sharedResources = new NetworkCredentials
			{
				Address = resourceId,
				Category = @"share",
				UserName = username,
				Password = password,
				Obscured = false
			};
			request.WriteData(sharedResources.ToString());

			using (request.GetResponse())
			{

			}
		}

		/// <summary>
		/// Returns the raw body text without JSON parsing, or null when the reply has no stream.
		/// </summary>
		public string PostResolvePath(string path, string machineId, string username, string password)
		{
			string url = string.Format(@"{0}/api/ams/location_operations/resolve", BackupConsoleUri);
			var request = new BaasRequest(url, @"POST", ApplicationJsonConstant);
			string resolvedPath = null;
			request.AddCookie("session", Session);
			var resolveNetworkSharedResourcesJson = new ResolveNetworkResourceObject
			{
				Path = path,
				MachineId = machineId,
				UserName = username,
				Password = password
			};
			request.WriteData(resolveNetworkSharedResourcesJson.ToString());

			using (WebResponse webResponse = request.GetResponse())
			{
				using (Stream stream = webResponse.GetResponseStream())
				{
					if (stream != null)
					{
						using (var sr = new StreamReader(stream))
						{
							resolvedPath = sr.ReadToEnd();
						}
					}
				}
			}
			return resolvedPath;
		}

		/// <summary>
		/// Reads one plan through the plan_drafts endpoint as BackupPlanV4.
		/// </summary>
		public BackupPlanV4 GetPlan(string planId)
		{
			string url = string.Format(@"{0}/api/ams/backup/plan_drafts/{1}", BackupConsoleUri, planId);
			var request = new BaasRequest(url, @"GET", ApplicationJsonConstant);

			request.AddCookie("session", Session);
			using (WebResponse webResponse = request.GetResponse())
			{
				return ReadObject<BackupPlanV4>(webResponse);
			}
		}

		/// <summary>
		/// Lists the plans from the plans endpoint without the Host segment.
		/// </summary>
		public BackupPlans GetPlans()
		{
			string url = string.Format(@"{0}/api/ams/backup/plans", BackupConsoleUri);
			var request = new BaasRequest(url, @"GET", ApplicationJsonConstant);

			request.AddCookie("session", Session);
			using (WebResponse webResponse = request.GetResponse())
			{
				return ReadObject<BackupPlans>(webResponse);
			}
		}

		/// <summary>
		/// Writes the options object as the draft's options body.
		/// </summary>
		public void SetPlanOptions(string planId, Options options)
		{
			string url = string.Format(@"{0}/api/ams/backup/plan_drafts/{1}/options", BackupConsoleUri, planId);
			var request = new BaasRequest(url, @"PUT", ApplicationJsonConstant);
			request.AddCookie("session", Session);

			request.WriteData(options.ToString());

			using (request.GetResponse())
			{
			}
		}

		/// <summary>
		/// Drops every character outside letters, digits, '.', '@', '_', '-', '+' and space, turns
		/// spaces into underscores, then cuts to 64 characters, e.g. "Backup User#1" becomes
		/// "Backup_User1". A null login makes Regex.Replace throw ArgumentNullException.
		/// </summary>
		public static string NormalizeLoginName(string login)
		{
			var regex = new Regex(@"[^a-zA-Z0-9.@_\-+ ]", RegexOptions.Compiled);
			string normalized = regex.Replace(login, String.Empty);
			normalized = normalized.Replace(" ", "_");
			return normalized.Substring(0, Math.Min(normalized.Length, 64));
		}
	}
}
