/*
 * Deletes files listed in an embedded XML resource: each Path attribute of a File element under
 * the FilesCleanup root is resolved against the application folder and passed to
 * IOHelper.DeleteFile.
 */
using System;
using ClientUpdater.Common;
using GarneVio.Updater.Shared;

namespace ClientUpdater.Tasks
{
	public sealed class FilesCleanupTask : ITask
	{
		private LocationHelper LocationHelper { get; set; }

		public FilesCleanupTask( LocationHelper locationHelper )
		{
			if ( locationHelper == null )
				throw new ArgumentNullException( "locationHelper" );

			LocationHelper = locationHelper;
		}

		public string Step
		{
			get{ return "Cleaning up files..."; }
		}

		public void Execute( )
		{
			var doc = new System.Xml.XmlDocument( );
			doc.LoadXml( Resources.FilesCleanup );
			// Selecting the attribute nodes directly makes file.Value the path text itself.
			var files = doc.SelectNodes( "/FilesCleanup/File/@Path" );
			if ( files != null )
			{
				foreach ( System.Xml.XmlNode file in files )
					if ( file != null && file.Value != null)
						IOHelper.DeleteFile( IOHelper.CombinePath( LocationHelper.ApplicationFolder, file.Value ) );
			}
		}
	}
}
