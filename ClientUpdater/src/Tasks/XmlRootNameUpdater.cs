/*
 * Renames the root element of the service settings, client settings and reports files to a fixed
 * name, and updates the service address stored in the service settings. Files that do not exist
 * are skipped.
 */
using System;
using System.IO;
using System.Xml;
using ClientUpdater.Common;
using GarneVio.Updater.Shared;

namespace ClientUpdater.Tasks
{
	public sealed class XmlRootNameUpdater
	{
		private LocationHelper LocationHelper { get; set; }

		private const string ServiceNamePath = "GarneVio/Settings/webref";
		private const string oldServiceName = "GarneVioService/BackupService.asmx";
		private const string newServiceName = "GarneVioService/BackupService.svc";

		public XmlRootNameUpdater( LocationHelper locationHelper )
		{
			if ( locationHelper == null )
				throw new ArgumentNullException( "locationHelper" );

			LocationHelper = locationHelper;
		}

		public void UpdateRootNames()
		{
			UpdateRootName(LocationHelper.ServiceSettingsFilePath);

			// Must run after the service settings root is renamed, since ServiceNamePath starts
			// with the new root name.
			UpdateServiceName(LocationHelper.ServiceSettingsFilePath);
			
			UpdateRootName(LocationHelper.ClientSettingsFilePath);

			UpdateRootName(LocationHelper.ReportsFilePath);
		}

		private void UpdateRootName(string xmlFilePath)
		{
			if( File.Exists( xmlFilePath ) )
			{
				var oldDocument = new XmlDocument();
				oldDocument.XmlResolver = null;
				oldDocument.Load( xmlFilePath );

			    XmlNode oldRootNode = oldDocument.DocumentElement;

				var newDocument = new XmlDocument();
			    XmlNode newRootNode = newDocument.CreateElement("GarneVio");
				newDocument.AppendChild( newRootNode );

			    // Only the root's content is copied; attributes on the old root and nodes outside
			    // it are not carried over.
			    newRootNode.InnerXml = oldRootNode.InnerXml;
				newDocument.Save( xmlFilePath );
			}
		}

		private void UpdateServiceName( string xmlFilePath )
		{
			if( !File.Exists( xmlFilePath ) )
				return;

			var doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load( xmlFilePath );

			XmlNode node = doc.SelectSingleNode( ServiceNamePath );
			if( node == null )
			{
				const string errMsg = "Cannot find node with service name {0}";
				throw new NullReferenceException( String.Format( errMsg, ServiceNamePath ) );
			}

			string serviceNameFromSettings = node.InnerText;

			serviceNameFromSettings = serviceNameFromSettings.Replace( oldServiceName, newServiceName ).Replace( "http://", "https://" );
			
			node.InnerText = serviceNameFromSettings;
			doc.Save( xmlFilePath );
		}
	}
}
