/*
 * A memory file whose copy step hands the destination's write stream to an IArchiveWriter instead
 * of copying its own content, so the data is produced while the zip entry is written. The checks,
 * property copying and clean-up follow a normal file copy, and each step is bracketed as a session
 * sub-operation.
 */
using Xceed.FileSystem;
using System.IO;
using GarneVio.Interfaces;

namespace GarneVio.Business.Backuper.LocalTransfer
{
	public class CustomMemoryFile : MemoryFile
	{
		private IArchiveWriter archiveWriter;

		public CustomMemoryFile(string fileName, IArchiveWriter archiveWriter)
		{
			this.Name = fileName;

			this.archiveWriter = archiveWriter;
		}

		protected override void DoCopyTo(FileSystemEventsSession session, FileSystemItem destination, bool replaceExistingFiles)
		{
			if (!base.Exists)
			{
				throw new ItemDoesNotExistException(this);
			}
			if (this.IsSameAs(destination))
			{
				throw new FileSystemNotSupportedException("Cannot copy a file onto itself.", this);
			}
			if (destination.Exists)
			{
				if (!replaceExistingFiles)
				{
					throw new ItemAlreadyExistsException(destination);
				}
				if ((destination.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				{
					throw new ItemIsReadOnlyException(destination);
				}
			}
			AbstractFile abstractFile = (AbstractFile)destination;
			session.Events.BeginSubOperation();
			try
			{
				base.ApplyPropertiesTo(session.Events, session.UserData, abstractFile);
			}
			finally
			{
				session.Events.EndSubOperation();
			}
			// createdDestination records that this copy created the destination; only then is the destination
			// deleted on failure, and a file that already existed is left in place.
			bool createdDestination = false;
			try
			{
				session.Events.BeginSubOperation();
				Stream stream;
				try
				{
					if (abstractFile.Exists)
					{
						stream = abstractFile.OpenWrite(session.Events, session.UserData, true);
					}
					else
					{
						stream = abstractFile.CreateWrite(session.Events, session.UserData);
						createdDestination = true;
					}
				}
				finally
				{
					session.Events.EndSubOperation();
				}
				try
				{
                    // Exceptions from the writer other than IOException, such as a cancel reason,
                    // pass through unchanged; an IOException is wrapped with this item as its
                    // source.
                    archiveWriter.Write(stream, session);
				}
				catch (IOException inner)
				{
					throw new FileSystemIOException("An I/O exception occurred while copying the data from the item to its destination.", this, inner);
				}
				finally
				{
					stream.Close();
				}
			}
			catch
			{
				if (createdDestination)
				{
					try
					{
						// Delete errors are swallowed so that the original exception is the one
						// rethrown.
						abstractFile.Delete();
					}
					catch
					{
					}
				}
				throw;
			}
			session.Events.BeginSubOperation();
			try
			{
				base.ApplyPropertiesTo(session.Events, session.UserData, abstractFile);
			}
			finally
			{
				session.Events.EndSubOperation();
			}
		}
	}
}
