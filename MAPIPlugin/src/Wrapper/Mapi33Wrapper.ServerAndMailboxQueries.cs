namespace MAPIPlugin.Wrapper 
{
	using System;
	using System.Collections;
	using MAPI33;
	using MAPIPlugin.Helpers;
	using GarneVio.Diagnostics.Interfaces;
	using System.DirectoryServices;

	#region public sealed class Mapi33Wrapper : IMapi, IDisposable

	public sealed partial class Mapi33Wrapper : IMapi, IDisposable
	{
		#region Implementation of IMapi

		#region public MAILBOX_STORE_INFO MailboxStoreQuery();

		/// <summary>
		/// The method returns information about default mail box store
		/// </summary>
		/// <returns>Information about default mail box store</returns>
		public MAILBOX_STORE_INFO MailboxStoreQuery()
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.VerboseDebug, new object[0],  System.Threading.Thread.CurrentThread.Name);
			MAILBOX_STORE_INFO o_Query;
			o_Query = new MAILBOX_STORE_INFO();

			MAPI33.IMsgStore store = null;
			try 
			{
				// check preconditions
				if ((this._g.Status & STATUS_TYPE.INITIALIZED) != STATUS_TYPE.INITIALIZED) 
				{
					throw new MapiException(MapiErrorCodes.UNKNOWERROR, "Plug-in is not initialized yet");
				}
				if ((this._g.Status & STATUS_TYPE.LOGON_SUCCEDED) != STATUS_TYPE.LOGON_SUCCEDED) 
				{
					throw new MapiException(MapiErrorCodes.UNKNOWERROR, "Not logged on yet");
				}

				// add query results
				// get store name from ActiveDirectory
				o_Query.Name = LDAP_StoreLookUp(STORE_TYPE.MAILBOX_STORE).Name;

				// determine store mount state
				try 
				{
					store = this.StoreLookUp(STORE_TYPE.MAILBOX_STORE);
					o_Query.IsMounted = true;
				}
				catch(MapiException e) 
				{
					DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.VerboseDebug, new object[0],  System.Threading.Thread.CurrentThread.Name, e.Message, e.StackTrace);
						
					if (e.Code == MapiErrorCodes.STOREDISMOUNTED) 
					{
						o_Query.IsMounted = false;
					}
					else 
					{
						throw;
					}
				}

				if (o_Query.IsMounted == true) 
				{
					//============ fill store ID

					object value = this.StorePropertyGet(store, Tags.PR_ENTRYID);
					o_Query.ID = ENTRYID.Create((byte[])value).ToString();
		
					//============ fill IsContainer value and MailboxesCount

					MAPI33.IExchangeManageStore4 manageStore = MAPI33.IExchangeManageStore4.FromIMsgStore(store);
					try 
					{
						MAPI33.IMAPITable mailboxTable;
						Error error = (Error)manageStore.GetMailboxTable(this._g.Server.DistinguishedName, out mailboxTable, MAPI33.IExchangeManageStore5.FLAGS.ReplicationEnumerator );
						if (error != Error.Success) 
						{
							throw new MapiException(MapiErrorCodes.UNKNOWERROR, String.Format("GetMailboxTable on object IExchangeManageStore5 failed with hr={0}", error));
						}

						try 
						{
							MAPI33.Tags[] colsToGet = new MAPI33.Tags[] { Tags.PR_DISPLAY_NAME };
							error = (Error)mailboxTable.SetColumns(colsToGet, MAPI33.IMAPITable.FLAGS.None);
							if (error != Error.Success)
							{
								throw new MapiException(MapiErrorCodes.UNKNOWERROR, String.Format("SetColumns on object IMAPITable failed with hr={0}", error));
							}

							int rowCount = 0;
							error = (Error)mailboxTable.GetRowCount(out rowCount);
							if (error != Error.Success)
							{
								throw new MapiException(MapiErrorCodes.UNKNOWERROR, String.Format("GetRowCount on object IMAPITable failed with hr={0}", error));
							}

							// fetch all available rows
							if (rowCount > 0)
							{
								MAPI33.MapiTypes.Value[,] rows;
								error = (Error)mailboxTable.QueryRows(rowCount, MAPI33.IMAPITable.FLAGS.None, out rows);
								if (error != Error.Success)
								{
									throw new MapiException(MapiErrorCodes.UNKNOWERROR, String.Format("QueryRows on object IMAPITable failed with hr={0}", error));
								}
								if (rowCount > rows.GetLength(0))
								{
									throw new MapiException(MapiErrorCodes.UNKNOWERROR, String.Format("Rows counter contains more rows({0}) than buffer({1}): batch fetching must be used", rowCount, rows.GetLength(0)));
								}

								for (int i_row = 0; i_row < rowCount; i_row++)
								{
									MAPI33.MapiTypes.Value[] values = this.MakeValues(rows, i_row);
									
									value = this.GetValueByTag(Tags.PR_DISPLAY_NAME, values);
									string mailboxName = (string)value;
								
									if (this.IsIgnoredMailbox(mailboxName))
									{
										this.PrintLine(String.Format("skipping system mailbox '{0}'", mailboxName), "MailboxStoreQuery");
										continue;
									}

									// mailbox is found, add it to count
									o_Query.MailboxesCount++;
								}
								o_Query.IsContainer = (o_Query.MailboxesCount > 0);
							}
						}
						finally 
						{
							if (mailboxTable != null) 
							{
								mailboxTable.Dispose();
							}
						}
					}
					finally 
					{
						if (manageStore != null) 
						{
							((IDisposable)manageStore).Dispose();
						}
					}
				}
			}
			finally 
			{
				if (store != null) 
				{
					this.LogoffStore(store);
				}
			}
			return o_Query;
		}

		#endregion

		#region public SERVER_INFO ServerQuery();

		/// <summary>
		/// The method returns information about default Exchange server
		/// </summary>
		/// <returns>Information about default Exchange server</returns>
		public SERVER_INFO ServerQuery()
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.VerboseDebug, new object[0],  System.Threading.Thread.CurrentThread.Name);
			SERVER_INFO o_Query;
			o_Query = new SERVER_INFO();

			// check preconditions
			if ((this._g.Status & STATUS_TYPE.INITIALIZED) != STATUS_TYPE.INITIALIZED) 
			{
				throw new MapiException(MapiErrorCodes.INITIALIZATIONERROR, "Plug-in is not initialized yet");
			}
			if ((this._g.Status & STATUS_TYPE.LOGON_SUCCEDED) != STATUS_TYPE.LOGON_SUCCEDED) 
			{
				throw new MapiException(MapiErrorCodes.INITIALIZATIONERROR, "Not logged on yet");
			}

			IMAPITable storesTable;
			Error error = (Error)this._g.Session.GetMsgStoresTable(MAPI33.IMAPISession.FLAGS.None , out storesTable);
			if (error!=Error.Success)
			{
				throw new MapiException(MapiErrorCodes.UNKNOWERROR, String.Format("GetMsgStoresTable on object IMAPISession failed with hr={0}", error));
			}
			try
			{
				MapiRestrictions.Restriction res = new MapiRestrictions.And(new MapiRestrictions.Or(new MapiRestrictions.Compare(Tags.PR_MDB_PROVIDER, MapiRestrictions.Compare.TYPES.Equal, new MapiTypes.MapiBinary(Tags.PR_MDB_PROVIDER, WellKnownValues.PR_MDB_PROVIDER.PrimaryUserGuid)) , new MapiRestrictions.Compare(Tags.PR_MDB_PROVIDER, MapiRestrictions.Compare.TYPES.Equal, new MapiTypes.MapiBinary(Tags.PR_MDB_PROVIDER, WellKnownValues.PR_MDB_PROVIDER.PublicGuid))), new MapiRestrictions.Compare(Tags.PR_RESOURCE_TYPE, MapiRestrictions.Compare.TYPES.Equal, new MapiTypes.MapiInt32(Tags.PR_RESOURCE_TYPE, 33)) );
				error = (Error)storesTable.Restrict(res, MAPI33.IMAPITable.FLAGS.None);
				if (error!=Error.Success)
				{
					throw new MapiException(MapiErrorCodes.UNKNOWERROR, String.Format("Restrict on object IMAPITable failed with hr={0}", error));
				}
			
				int count = 0;
				error = (Error)storesTable.GetRowCount(out count);
				if (error!=Error.Success)
				{
					throw new MapiException(MapiErrorCodes.UNKNOWERROR, String.Format("GetRowCount on object IMAPITable failed with hr={0}", error));
				}
				if (count < 1)
				{
					throw new MapiException(MapiErrorCodes.INITIALIZATIONERROR, "No store found, at least 1 expected");
				}
				
				o_Query.StoresCount = count;
				// deal with root folder
				o_Query.IsContainer = (o_Query.StoresCount > 0);
			}
			finally 
			{
				if (storesTable != null) 
				{
					storesTable.Dispose();
				}
			}

			return o_Query;
		}

		#endregion

		#region public SERVER[] ServersEnumerate();

		/// <summary>
		/// The method enumerates Exchange servers in Exchange organization
		/// </summary>
		/// <returns>The list of Exchange servers in Exchange organization</returns>
		public SERVER[] ServersEnumerate()
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.VerboseDebug, new object[0],  System.Threading.Thread.CurrentThread.Name);
			SERVER[] o_Servers = new SERVER[] {};

			DirectoryEntry[] exchServers = MAPI33.Helpers.ActiveDirectory.ExchangeServers();
			try
			{
				if (exchServers.Length >0)
				{
					SERVER server;
					ArrayList aServers = new ArrayList();
					string exchangeServerName;
					foreach (DirectoryEntry exchangeServer in exchServers) 
					{
						exchangeServerName = Environment.MachineName;
						if (_exchangeServer != "" && _exchangeServer != null)
						{						
							exchangeServerName = _exchangeServer;
						}				
						if (exchangeServer.Name.ToLower() == "cn=" + exchangeServerName.ToLower())
						{
							server = new SERVER();
							server.Name = exchangeServer.Name.Replace("CN=", "");
							server.DistinguishedName = exchangeServer.Name;					
						
							server.ID = MakeEntryID(server.Name);
							server.Mailboxes = new MAILBOX[]{};

							aServers.Add(server);
						}
					}
					o_Servers = new SERVER[aServers.Count];
					for (int i_serv=0; i_serv < aServers.Count; i_serv++) 
					{
						o_Servers[i_serv] = (SERVER)aServers[i_serv];						
					}
				}
			}
			finally
			{
				foreach (DirectoryEntry entry in exchServers)
				{
					if (entry != null)
					{
						entry.Dispose();
					}
				}
			}

			return o_Servers;
		}



		#endregion

		#region private string MakeStoreDN(string emailAddressDN)

		/// <summary>
		/// The method makes the distinguished name of the private mailbox store 
		/// (/O=organization/OU=site/CN=Servers/CN=server/CN=Microsoft Private MDB) from 
		/// externally visible email address (distinguished name 
		/// /O=organization/OU=site/CN=recipients/CN=user_alias) and the current Exchange server name
		/// </summary>
		/// <param name="emailAddressDN">Externally visible email address (distinguished name 
		/// /O=organization/OU=site/CN=recipients/CN=user_alias)</param>
		/// <returns>The string containing the distinguished name of the private mailbox store 
		/// (/O=organization/OU=site/CN=Servers/CN=server/CN=Microsoft Private MDB)</returns>
		private string MakeStoreDN(string emailAddressDN)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.VerboseDebug, new object[]{emailAddressDN},  System.Threading.Thread.CurrentThread.Name);
			string o_Result = "";
			string email = emailAddressDN.ToLower();
			int indexOfRecipients = email.IndexOf("/cn=recipients/");
			if (indexOfRecipients > -1)
			{
				o_Result = String.Format("{0}/CN=Servers/CN={1}/CN=Microsoft Private MDB", emailAddressDN.Substring(0,indexOfRecipients), this._g.Server.Name);
			}
			else
			{
				throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, "Expected substring is missing in function 'MakeStoreDN' with parameter emailAddressDN=" + emailAddressDN);
			}

			return o_Result;
		}

		#endregion

		#region private bool IsIgnoredMailbox(string name)

		/// <summary>
		/// The method determines if the mailbox should be excluded from sequence
		/// </summary>
		/// <param name="name">Name of mailbox</param>
		/// <returns>'true' if object should be excluded and 'false' otherwise</returns>
		private bool IsIgnoredMailbox(string name)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.VerboseDebug, new object[]{name},  System.Threading.Thread.CurrentThread.Name);
			bool o_Result = true;

			if ((name.StartsWith("SMTP (") && name.EndsWith("})")) || name == "System Attendant" || name == "Microsoft System Attendant" || (name.StartsWith("SystemMailbox{") && name.EndsWith("}")))
			{
				// SMTP (address){8FC13406-D9F0-4083-836B-9FF10F06DCE9}
				// System Attendant
				// Microsoft System Attendant
				// SystemMailbox{1f05a927-61f3-48d1-8fdf-04e3dd4df7d1}
				// These mailboxes are not visible in Outlook
				o_Result = true;
			}
			else 
			{
				o_Result = false;
			}
			return o_Result;
		}
		#endregion

		#region public bool PublicFolderStoreIsMounted()

		/// <summary>
		/// The method determines if the public folder store is mounted
		/// </summary>
		/// <returns>'true' if the public folder store is mounted and 'false' otherwise</returns>
		public bool PublicFolderStoreIsMounted()
		{
			return this.IsStoreMounted(STORE_TYPE.PUBLIC_FOLDER_STORE);
		}
		#endregion

		#region public bool MailboxStoreIsMounted()

		/// <summary>
		/// The method determines if default mailbox store is mounted
		/// </summary>
		/// <returns>'true' if default mailbox store is mounted and 'false' otherwise</returns>
		public bool MailboxStoreIsMounted()
		{
			return this.IsStoreMounted(STORE_TYPE.MAILBOX_STORE);
		}
		#endregion

		#region private bool IsStoreMounted(STORE_TYPE type)

		/// <summary>
		/// The method determines if specified message store is mounted
		/// </summary>
		/// <returns>'true' if the specified message store is mounted and 'false' otherwise</returns>
		private bool IsStoreMounted(STORE_TYPE type)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.VerboseDebug, new object[]{type},  System.Threading.Thread.CurrentThread.Name);
			bool o_Result = false;

			IMsgStore store = null;
			try 
			{
				// check preconditions
				if ((this._g.Status & STATUS_TYPE.INITIALIZED) != STATUS_TYPE.INITIALIZED) {
					throw new MapiException(MapiErrorCodes.UNKNOWERROR, "Plug-in is not initialized yet");
				}
				if ((this._g.Status & STATUS_TYPE.LOGON_SUCCEDED) != STATUS_TYPE.LOGON_SUCCEDED) {
					throw new MapiException(MapiErrorCodes.UNKNOWERROR, "Not logged on yet");
				}

				// determine store mount state
				try 
				{
					store = this.StoreLookUp(type);
					o_Result = true;
				}
				catch(MapiException e) 
				{
					DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.VerboseDebug, new object[0],  System.Threading.Thread.CurrentThread.Name, e.Message, e.StackTrace);
						
					if (e.Code == MapiErrorCodes.STOREDISMOUNTED) 
					{
						o_Result = false;
					}
					else 
					{
						throw;
					}					
				}
			}
			finally 
			{
				if (store != null) 
				{
					this.LogoffStore(store);
				}
			}
			return o_Result;
		}
		#endregion

		#region public  bool MailboxIsLinkedToUser(string id)

		/// <summary>
		/// The method determines if specified mailbox is linked to an existing user
		/// </summary>
		/// <param name="id">Entry ID of mailbox</param>
		/// <returns>'true' if specified mailbox is linked to an existing user and 'false' otherwise</returns>
		public bool MailboxIsLinkedToUser(string id)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.VerboseDebug, new object[]{id},  System.Threading.Thread.CurrentThread.Name);
			bool o_Result = false;

			IMsgStore store = null;
			try 
			{
				// check preconditions
				if ((this._g.Status & STATUS_TYPE.INITIALIZED) != STATUS_TYPE.INITIALIZED) {
					throw new MapiException(MapiErrorCodes.INITIALIZATIONERROR, "Plug-in is not initialized yet");
				}
				if ((this._g.Status & STATUS_TYPE.LOGON_SUCCEDED) != STATUS_TYPE.LOGON_SUCCEDED) {
					throw new MapiException(MapiErrorCodes.INITIALIZATIONERROR, "Not logged on yet");
				}

				if (Global.IsFilled(id) == false) {
					throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, "Argument 'id' is not specified");
				}

				MAILBOX mailbox = this.MailboxGet(ENTRYID.Create(id));

				// add user
				// try get user information
				try 
				{
					mailbox.User = LDAP_GetUserInfo(mailbox.UserGUID, mailbox.Name);
					o_Result = true;
				}
				catch(MapiException e) 
				{
					DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.VerboseDebug, new object[0],  System.Threading.Thread.CurrentThread.Name, e.Message, e.StackTrace);
						
					if (e.Code == MapiErrorCodes.NOUSERFOUNDFORMAILBOX)
					{
						o_Result = false;
					}
					else 
					{
						throw;
					}
				}
			}
			finally 
			{
				if (store != null) 
				{
					this.LogoffStore(store);
				}
			}
			return o_Result;
		}

		#endregion

		#region public  bool MailboxIsAccessible(string id)

		/// <summary>
		/// The method determines if specified mailbox is accessible
		/// </summary>
		/// <param name="id">Entry ID of mailbox</param>
		/// <returns>'true' if specified mailbox is accessible and 'false' otherwise</returns>
		public bool MailboxIsAccessible(string id)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.VerboseDebug, new object[]{id},  System.Threading.Thread.CurrentThread.Name);
			IMsgStore store = null;
			try 
			{
				// check preconditions
				if ((this._g.Status & STATUS_TYPE.INITIALIZED) != STATUS_TYPE.INITIALIZED) {
					throw new MapiException(MapiErrorCodes.INITIALIZATIONERROR, "Plug-in is not initialized yet");
				}
				if ((this._g.Status & STATUS_TYPE.LOGON_SUCCEDED) != STATUS_TYPE.LOGON_SUCCEDED) {
					throw new MapiException(MapiErrorCodes.INITIALIZATIONERROR, "Not logged on yet");
				}

				if (Global.IsFilled(id) == false) {
					throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, "Argument 'id' is not specified");
				}
				ENTRYID entryID = ENTRYID.Create(id);

				// get new MAPI store
				store = this.StoreLookUp(STORE_TYPE.MAILBOX_STORE);
	
				return this.StoreIsAccessible(entryID);
			}
			finally 
			{
				if (store != null) 
				{
					this.LogoffStore(store);
				}
			}		
		}

		#endregion

		#region public MAILBOX[] MailboxesEnumerate()

		/// <summary>
		/// The method returns collective of available mailboxes in default mail box store
		/// </summary>
		/// <returns>Collective of available mailboxes in default mail box store</returns>
		public MAILBOX[] MailboxesEnumerate()
		{
			// NOTE: this procedure is mapi-owned,
			//       so no extended logging is used

			return this.MailboxesEnumerate(false, false);
		}
		#endregion

		#endregion

	}
	#endregion
}
