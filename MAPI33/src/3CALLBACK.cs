using System;

namespace MAPI33 
{
	/// <summary>
	/// IIExchangeImportContentsChanges
	/// </summary>
	public interface IIExchangeImportContentsChanges : IIExchangeImportChanges
	{
        Error GetLastError(Error Result, out MAPIERROR MAPIError);

        Error Config(IStream Stream);

        Error UpdateState(IStream Stream);

        [Flags]		// used by IIExchangeImportContentsChanges.ImportMessageChange
		public enum FLAGS : uint 
		{
            Default = 0x00000000,

			/// <summary>
			/// Message should be marked as an associated message
			/// </summary>
			Associated = 0x00000010,
		}

		Error ImportMessageChange(MapiTypes.Value[] Props, FLAGS Flags, out IMessage Message);

        Error ImportMessageDeletion(MapiTypes.MapiBinaryArray SourceKeys);

        Error ImportPerUserReadStateChange(READSTATE[] ReadState);

        Error ImportMessageMove(byte[] SourceKeySrcFolder, byte[] SourceKeySrcMessage, byte[] PCLMessage, byte[] SourceKeyDestMessage, byte[] ChangeNumDestMessage);
	}

	/// <summary>
	/// IIExchangeImportContentsChanges2
	/// </summary>
	public interface IIExchangeImportContentsChanges2 : IIExchangeImportContentsChanges
	{
        Error ConfigForConversionStream(IStream Stream, IIExchangeImportContentsChanges.FLAGS Flags, MapiTypes.Value[] Conversion);

		Error ImportMessageChangeAsAStream(MapiTypes.Value[] Props, IIExchangeImportContentsChanges.FLAGS Flags, out IStream Stream);
	}
  
	/// <summary>
	/// IIExchangeImportHierarchyChanges
	/// </summary>
	public interface IIExchangeImportHierarchyChanges : IIExchangeImportChanges
	{
        Error GetLastError(Error Result, out MAPIERROR MAPIError);

        Error Config(IStream Stream);

        Error UpdateState(IStream Stream);

        Error ImportFolderChange(MapiTypes.Value[] Props);

        Error ImportFolderDeletion(MapiTypes.MapiBinaryArray SourceKeys);
	}

	/// <summary>
	/// IMAPIAdviseSink
	/// </summary>
	public interface IMAPIAdviseSink
	{
        Error OnNotify(MapiNotifications.NOTIFICATION[] Notifications);

		/// <summary>
		/// Notification Types
		/// </summary>
		[Flags()]
		public enum EventTypes : uint
		{
			/// <summary>
			/// defined by MAPI subsystem
			/// </summary>
			ReservedForMapi			= 0x40000000,
			/// <summary>
			/// defined by MAPI subsystem
			/// </summary>
			Extended				= 0x80000000,

			/// <summary>
			/// Critical Error
			/// </summary>
			CriticalError			= 0x00000001,

			/// <summary>
			/// Mail Notification
			/// </summary>
			NewMail					= 0x00000002,

			/// <summary>
			/// Object Created
			/// </summary>
			ObjectCreated			= 0x00000004,

			/// <summary>
			/// Object Deleted
			/// </summary>
			ObjectDeleted			= 0x00000008,

			/// <summary>
			/// Object Modified
			/// </summary>
			ObjectModified			= 0x00000010,

			/// <summary>
			/// Object Moved
			/// </summary>
			ObjectMoved				= 0x00000020,

			/// <summary>
			/// Object Copied
			/// </summary>
			ObjectCopied			= 0x00000040,

			/// <summary>
			/// Search Complete
			/// </summary>
			SearchComplete			= 0x00000080,

			/// <summary>
			/// Table Modified
			/// </summary>
			TableModified			= 0x00000100,

			/// <summary>
			/// Status Object Modified
			/// </summary>
			StatusObjectModified	= 0x00000200,
		}
	}

	/// <summary>
	/// IMAPIProgress
	/// </summary>
	public interface IMAPIProgress 
	{
		Error Progress(uint Value, uint Count, uint Total);

		Error GetFlags(out FLAGS Flags);

        Error GetMax(out uint Max);

		Error GetMin(out uint Min);

		/// <summary>
		/// Flags parameter
		/// </summary>
		/// <remarks>
		/// The SetLimits method uses this value to let the caller know if the progress object supports a simple top-level indicator 
		///	that displays the overall progress bar
		/// </remarks>
		[Flags()]
		public enum FLAGS : uint
		{
            Default = 0,

			/// <summary>
			/// this is a top level arg
			/// </summary>
			TopLevel	= 0x00000001
		}

		Error SetLimits(ref uint Min, ref uint Max, ref FLAGS Flags);
	}
}
