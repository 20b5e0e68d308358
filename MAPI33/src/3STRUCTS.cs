using System;
using System.Runtime.InteropServices;

namespace MAPI33 
{

	/// <summary>
	/// Values for IStorage::Stat
	/// </summary>
	[Flags()]
	public enum STATFLAG : uint
	{
		Default = 0,

		/// <summary>
		/// Specifies that the <b>pwcsName</b> member is not to be returned in
		/// the STATSTG structure, saving a memory allocation operation.
		/// </summary>
		NoName=1,
		
		NoOpen=2,
	}

	[Serializable()]
	public class STATSTG 
	{
		public string Name; 
		
		public uint Type;
		
		public ulong Size;

		public DateTime LastModificationTime;

		public DateTime CreationTime;

		public DateTime LastAccessTime;

		public uint Mode;

		public uint LocksSupported;
		
		public Guid ClsId;
		
		public uint StateBits;
	}

	/// <summary>
	/// Commit Flags
	/// </summary>
	[Flags()]
	public enum STGC: uint
	{
		/// <summary>
		/// MAPI Default
		/// </summary>
		Default						= 0,

		Overwrite					=1,
		
		OnlyIfCurrent				=2,

		DangerouslyCommitMerelyToDiskCache = 4,

		/// <summary>
		/// STGC_CONSOLIDATE
		/// </summary>
		/// <remarks>
		/// This is the only action performed by the Commit method if, prior to
		/// this call, the IStream object had been opened in <see cref="STGM.Transacted"/>.
		/// </remarks>
		Consolidate					=8,

    }

	[Flags()]
	public enum STGM: uint 
	{

		Read						= 0x00000000, // default

		Write						= 0x00000001,

		ReadWrite					= 0x00000002,

		ShareDenyNone				= 0x00000040,

		ShareDenyRead				= 0x00000030,

		ShareDenyWrite				= 0x00000020,

		ShareExclusive				= 0x00000010,

		FailIfThere					= 0x00000000, // default

		Direct						= 0x00000000,

		Create						= 0x00001000,

		Transacted					= 0x00010000,
		
		NoScratch					= 0x00100000,
		
		NoSnapshot					= 0x00200000,

		DirectSWMR					= 0x00400000,

		Priority					= 0x00040000,

		Convert						= 0x00020000,
		
		/// <summary>
		/// Temporary Storages Will be Deleted When Done
		/// </summary>
		DeleteOnRelease				= 0x04000000,
		
		SOFUniqueFilename			= 0x80000000,

		Simple						= 0x08000000
	}

	/// <summary>
	/// STGMOVE
	/// </summary>
	[Flags()]
	public enum STGMOVE : uint 
	{
        Move	= 0,

        Copy	= 1,

		ShallowCopy 	= 2
	}

	/// <summary>
	/// A DWORD value that contains one or more of the values defined by
	/// the STGSTRM enumeration
	/// </summary>
	[Flags()]
	public enum STGSTRM : uint
	{
			Reset		=0,
			Current		=0x10000000, // for IStream::Seek
			Create		=0x00001000,	// if the stream does not already exist, it will be created. Is ignore if used with STGM_CONVERT or STGM_READ
			Modify		=0x00000002		// allow modification of the stream
    }
}
