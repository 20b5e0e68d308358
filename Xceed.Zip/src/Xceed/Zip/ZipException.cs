/*
 * Serves as the base exception for zip errors. It adds an optional reference to the zip file
 * involved and appends that file's full name to the message when the reference is set. All
 * constructors chain to the four-argument one.
 */
using System;
using Xceed.FileSystem;
using System.Runtime.InteropServices;

namespace Xceed.Zip
{
	[ComVisible( false )]
	public class ZipException : FileSystemException
	{
		[ComVisible( false )]
		public override string Message
		{
			[ComVisible( false )]
			get
			{
				string message = base.Message;

				if( this.ZipFile != null )
				{
					// Any exception from reading FullName is swallowed, so Message falls back to
					// the base text instead of throwing.
					try
					{
						return ( message + "\r\n" + "Zip file: " + this.ZipFile.FullName );
					}
					catch
					{
					}
				}

				return message;
			}
		}

		public ZipException( string message )
			: this( message, null, null, null )
		{
		}

		public ZipException( string message, AbstractFile zipFile )
			: this( message, zipFile, null, null )
		{
		}

		public ZipException( string message, AbstractFile zipFile, Exception inner )
			: this( message, zipFile, null, inner )
		{
		}

		public ZipException( string message, AbstractFile zipFile, FileSystemItem item )
			: this( message, zipFile, item, null )
		{
		}

		public ZipException( string message, 
			AbstractFile zipFile, 
			FileSystemItem item, 
			Exception inner )
			: base( message, item, inner )
		{	
			m_zipFile = null;

			m_zipFile = zipFile;
		}

		private AbstractFile m_zipFile;

		[ComVisible( false )]
		public AbstractFile ZipFile
		{
			[ComVisible( false )]
			get
			{ 
				return m_zipFile;
			}
			// The file can be set after construction, which changes what Message reports.
			[ComVisible( false )]
			set
			{
				m_zipFile = value;
			}
		}
	}
}
