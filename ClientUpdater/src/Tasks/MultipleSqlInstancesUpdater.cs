/*
 * Moves SQL Server settings from a single-server layout to a list. Execute first rewrites the
 * service settings file, wrapping the old SQLServer, SQLUser, SQLPassword, UseIntegratedSecurity
 * and ActivateSQLServer values into one SqlServerSettings entry under a new SqlServers element. It
 * then rewrites the schedule file so each ClientSQLDatabase gains a SqlServer child taken from the
 * third backslash-separated part of its Name. Names that mention no instance installed per the
 * registry first get MSSQLSERVER inserted as that third part.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ClientUpdater.Common;
using Microsoft.Win32;

namespace ClientUpdater.Tasks
{
	public class MultipleSqlInstancesUpdater : ITask
	{
		private readonly string ServiceSettingsPath;
		private readonly string SchedulePath;

		public MultipleSqlInstancesUpdater(string serviceSettingsPath, string schedulePath)
		{
			ServiceSettingsPath = serviceSettingsPath;
			SchedulePath = schedulePath;
		}

		public void Execute()
		{
			UpdateServiceSettings();
			UpdateScheduleXml();
		}

		private void UpdateScheduleXml()
		{
			var xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			xmlDocument.Load(SchedulePath);

			var sqlDatabases = xmlDocument.SelectNodes("ArrayOfScheduleTask/ScheduleTask/SQLDatabases/ClientSQLDatabase");
			if( sqlDatabases != null )
			{
				foreach( XmlNode node in sqlDatabases )
					if (node.SelectSingleNode("SqlServer") == null)
					{
						var nameNode = node.SelectSingleNode("Name");
						// Name is rewritten before the SqlServer node is built, because that node
						// copies a part of the updated text.
						UpdateNameNode(nameNode);
						node.AppendChild(CreateSqlServerNodeFromNameNode(xmlDocument, nameNode));
					}
			}

			xmlDocument.Save(SchedulePath);
		}

		private void UpdateNameNode(XmlNode nameNode)
		{
			var dbName = nameNode.InnerText;

			var sqlInstances = GetSqlInstances();

			// A case-insensitive substring test: an instance named SQLEXPRESS matches a Name
			// containing sqlexpress anywhere.
			foreach( var sqlInstance in sqlInstances )
				if( dbName.ToUpper().Contains(sqlInstance.ToUpper()) )
					return;

			// Example: X\srv\mydb splits into X, srv, mydb and becomes X\SRV\MSSQLSERVER\mydb; a
			// Name with no backslash has no second part and the indexing throws.
			var pathParts = new List<string>(dbName.Split(new []{'\\'}));

			pathParts[1] = pathParts[1].ToUpper();
			pathParts.Insert(2, "MSSQLSERVER");

			nameNode.InnerText = string.Join("\\", pathParts.ToArray());
		}

		private XmlNode CreateSqlServerNodeFromNameNode( XmlDocument xmlDocument, XmlNode nameNode )
		{
			XmlElement sqlServerNode = xmlDocument.CreateElement("SqlServer");

			var dbFullName = nameNode.InnerText;


			var dataSource = dbFullName.Split(new[] {'\\'});

			try
			{
				// Index 2 is the third part, MSSQLSERVER in X\SRV\MSSQLSERVER\mydb; a Name with
				// fewer than three parts lands in the catch, which replaces the error with a
				// message-only exception.
				sqlServerNode.InnerText = dataSource[2];
			}
			catch
			{
				throw new Exception("Tag name in ClientSQLDatabase is not correct");
			}

			return sqlServerNode;
		}

		private void UpdateServiceSettings()
		{
			var SettingsXml = new XmlDocument();
			SettingsXml.XmlResolver = null;

			SettingsXml.Load(ServiceSettingsPath);


			string sqlServer = XmlHelper.GetValue(SettingsXml, SettingsTags.BaseTag + "/Settings/SQLServer");
			XmlNode sqlServers = SettingsXml.SelectSingleNode(SettingsTags.BaseTag + "/Settings/SqlServers");

			// Only the old layout is converted: a SQLServer value is present and no SqlServers
			// element exists yet, so an already migrated file is not saved again.
			if (sqlServer != null && sqlServers == null)
			{
				string sqlUser = XmlHelper.GetValue(SettingsXml, SettingsTags.BaseTag + "/Settings/SQLUser");
				string sqlPassword = XmlHelper.GetValue(SettingsXml, SettingsTags.BaseTag + "/Settings/SQLPassword");
				string useIntegratedSecurity = XmlHelper.GetValue(SettingsXml, SettingsTags.BaseTag + "/Settings/UseIntegratedSecurity");
				string isChecked = XmlHelper.GetValue(SettingsXml, SettingsTags.BaseTag + "/Settings/ActivateSQLServer");

				XmlElement sqlNode = CreateSqlServiceSettingsXmlElement(SettingsXml, sqlServer, sqlUser, sqlPassword, useIntegratedSecurity, isChecked);

				XmlNode settingsTag = SettingsXml.SelectSingleNode(SettingsTags.BaseTag + "/Settings");
				if (settingsTag != null)
					settingsTag.AppendChild(sqlNode);
				else
					throw new Exception("ServiceSettings.xml doesn't contain Settings Tag");
				
				SettingsXml.Save(ServiceSettingsPath);
			}
		}

		private XmlElement CreateSqlServiceSettingsXmlElement(XmlDocument xmlDocument, string sqlServer, string sqlUser, string sqlPassword, string useIntegratedSecurity, string isChecked)
		{
			XmlElement sqlServers = xmlDocument.CreateElement("SqlServers");
			XmlElement sqlServerSettings = xmlDocument.CreateElement("SqlServerSettings");

			sqlServerSettings.AppendChild( XmlHelper.CreateXmlElement(xmlDocument, "SqlServer", sqlServer) );
			sqlServerSettings.AppendChild( XmlHelper.CreateXmlElement(xmlDocument, "SqlUser", sqlUser) );
			sqlServerSettings.AppendChild( XmlHelper.CreateXmlElement(xmlDocument, "SqlPassword", sqlPassword) );
			sqlServerSettings.AppendChild( XmlHelper.CreateXmlElement(xmlDocument, "UseIntegratedSecurity", useIntegratedSecurity) );
			sqlServerSettings.AppendChild( XmlHelper.CreateXmlElement(xmlDocument, "IsChecked", isChecked) );

			sqlServers.AppendChild( sqlServerSettings );

			return sqlServers;
		}

		private IEnumerable<string> GetSqlInstances()
		{
			var sqlInstances = new List<string>();

			const string regPath32Bit = @"SOFTWARE\Microsoft\Microsoft SQL Server";
			const string regPath64Bit = @"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server";

			var registryKeys = new List<string>{ regPath32Bit, regPath64Bit };

			// Both the native and the Wow6432Node branches of HKLM are read so instances
			// registered by 32- or 64-bit setups are found; absent keys or values are skipped and
			// duplicates are added once.
			foreach (var key in registryKeys)
			{
				using (RegistryKey sqlInstancesKey = Registry.LocalMachine.OpenSubKey(key))

				if (sqlInstancesKey != null)
				{
					var instances = (string[])sqlInstancesKey.GetValue("InstalledInstances");

					if (instances != null && instances.Length > 0)
						foreach( var sqlInstance in instances )
							if( !sqlInstances.Contains(sqlInstance) )
								sqlInstances.Add(sqlInstance);
				}
			}

			return sqlInstances;
		}
	}
}
