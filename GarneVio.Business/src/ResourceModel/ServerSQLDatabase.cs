/*
 * Models a server-side SQL file whose Name is a path starting with the computer name. The
 * computer, directory and file name are cut from that path for service calls. Versions are
 * supplied at construction or fetched on first read of Versions, and Delete asks the service to
 * apply retention deletion.
 */
namespace GarneVio.Business.ResourceModel {
	using System;
	using System.IO;
	using System.Text;

	using GarneVio.Client.Shared.Text;
	using GarneVio.Client.Shared.SystemCore;
	using GarneVio.Common;
	using GarneVio.KnownObjects;
	using GarneVio.Logging;
	using GarneVio.Service.Communication;

	using GarneVio.Resources;

	using GarneVio.GarneVioWebService.GarneVioServiceReference;


	public class ServerSQLDatabase : Resource
	{
		private FileVersion[] versions;

		public ServerSQLDatabase(string name, long size,FileVersion[] versions)
			: base(name)
		{
			this.Size = size;
            this.versions = versions;
		}

		protected FileVersion[] GetVersions()
		{
			try
			{
				// On any failure this logs the error and returns null, so Versions stays unloaded
				// and retries on its next read.
				return RetryProcessHelper.GetFileObject(new FileInformation(){Name = FileName,Path = Directory},Computer);
			}
			catch(Exception ex)
			{
				EventLogWriter.WriteError(MessageFormat.DoFormat(GarneVio.Resources.ResourceStrings.GetString("VERSION_DOWNLOAD_FAILED"), this.Name), ex, LogAction.Delete, LogType.Sql);
			}
			return null;
		}

		public override void Delete(DeleteCriteria criteria)
		{
			try
			{
				CommunicationService.Service.RetentionDeleteFile(new FileInformation(){Name = FileName,Path = Directory},this.Computer, criteria);
			}
			catch(Exception ex)
			{
				// Only this service error code produces a user-facing notice; every other failure
				// goes to the event log.
				if(ex.Message.IndexOf("BAWS009004") >= 0)
				{
				        MessageDialogs.ShowInformationMessage(GarneVio.Resources.ResourceStrings.GetString("CANNOT_DELETE_SOURCEFILE"));
				}
				else
				{
                    EventLogWriter.WriteError(MessageFormat.DoFormat(GarneVio.Resources.ResourceStrings.GetString("DELETE_SERVER_FILE_FAILED"), this.Name), ex, LogAction.Delete, LogType.Sql);
				}
			}
		}

		public override Resource Clone()
		{
			// Reading Versions here fetches the versions from the service if they are not loaded
			// yet.
			return new ServerSQLDatabase(Name, Size, Versions);
		}

		public long Size
		{
			get;
			set;
		}
		public string FileName
		{
			get { return Path.GetFileName(this.Name); }
		}
		public string Directory
		{
			get
			{
				// On Windows, Name "SRV\Data\db.bak" gives "SRV\Data", then the part from the
				// first separator, "\Data". A Name with no separator in its directory part gives
				// an empty string.
				string dir = Path.GetDirectoryName(this.Name);
				int i = dir.IndexOf(Path.DirectorySeparatorChar);
				dir = i < 0 ? string.Empty : dir.Substring(i);
				return dir;
			}
		}
		public string Computer
		{
			// Name must contain a separator; otherwise IndexOf returns -1 and Substring throws.
			get { return this.Name.Substring(0, this.Name.IndexOf(Path.DirectorySeparatorChar)); }
		}

		public FileVersion[] Versions
		{
			get { return versions ?? (versions = GetVersions()); }
		}
	}
}
