/*
 * Declares the public delegates and option enums the zip component exposes, plus internal flag
 * enums that mirror ZIP header fields. Every delegate uses the (sender, args) shape. Flag enums
 * are combined with bitwise OR and read back with masks.
 */
using System;
using System.Runtime.InteropServices;
using Xceed.FileSystem;

namespace Xceed.Zip
{
	[ComVisible(false)]
	public delegate void BuildingZipByteProgressionEventHandler(object sender, ByteProgressionEventArgs e);

	[ComVisible(false)]
	public delegate void BuildingZipItemProgressionEventHandler(object sender, ItemProgressionEventArgs e);

	[ComVisible(false)]
	public delegate void CopyingZipByteProgressionEventHandler(object sender, ByteProgressionEventArgs e);

	internal enum Dirtiness : ushort
	{
		[ComVisible(false)]
		Clean,
		[ComVisible(false)]
		Dirty
	}

	[ComVisible(false)]
	public enum DiskRequiredAction
	{
		[ComVisible(false)]
		Fail,
		[ComVisible(false)]
		Continue
	}

	[ComVisible(false)]
	public delegate void DiskRequiredEventHandler(object sender, DiskRequiredEventArgs e);

	[ComVisible(false)]
	public enum DiskRequiredReason
	{
		[ComVisible(false)]
		Reading,
		[ComVisible(false)]
		Updating,
		[ComVisible(false)]
		DiskFull,
		[ComVisible(false)]
		SplitSizeReached,
		[ComVisible(false)]
		Deleting
	}

	/// <summary>
	/// Numbering starts at 1, so default(EncryptionMethod), which is 0, names no member.
	/// </summary>
	[ComVisible(false)]
	public enum EncryptionMethod
	{
		[ComVisible(false)]
		Compatible = 1,
		[ComVisible(false)]
		WinZipAes = 2
	}

	/// <summary>
	/// Flags combine: Unicode | FileTimes is 3, and None means no extra header.
	/// </summary>
	[Flags]
	[ComVisible(false)]
	public enum ExtraHeaders
	{
		[ComVisible(false)]
		None = 0,
		[ComVisible(false)]
		Unicode = 1,
		[ComVisible(false)]
		FileTimes = 2,
		[ComVisible(false)]
		ExtendedTimeStamp = 4
	}

	internal enum FeatureID
	{
		[ComVisible(false)]
		NoFeatureSpecified,
		[ComVisible(false)]
		Deflate64,
		[ComVisible(false)]
		Zip64,
		[ComVisible(false)]
		Spanning,
		[ComVisible(false)]
		Sfx,
		[ComVisible(false)]
		ExtraHeaders,
		[ComVisible(false)]
		WinZipAes
	}

	[ComVisible(false)]
	public delegate void GatheringZipContentByteProgressionEventHandler(object sender, ByteProgressionEventArgs e);

	[ComVisible(false)]
	public delegate void ReadingZipItemProgressionEventHandler(object sender, ItemProgressionEventArgs e);

	[ComVisible(false)]
	public enum SplitNameFormat
	{
		[ComVisible(false)]
		None,
		[ComVisible(false)]
		XceedZipActiveX,
		[ComVisible(false)]
		PkZip,
		[ComVisible(false)]
		WinZip,
		[ComVisible(false)]
		FileExtension
	}

	/// <summary>
	/// Stored is 0 and Deflated is 8, the codes ZIP headers use for no compression and for deflate.
	/// </summary>
	[Flags]
	internal enum ZipCompressionMethod : ushort
	{
		[ComVisible(false)]
		Stored = 0,
		[ComVisible(false)]
		Deflated = 8,
		[ComVisible(false)]
		Deflated64 = 9,
		[ComVisible(false)]
		BurrowWheeler = 12,
		[ComVisible(false)]
		Unknown = 99
	}

	/// <summary>
	/// Bit values match System.IO.FileAttributes for the members they share, except Normal, which
	/// is 0 here; a hidden read-only file is 3.
	/// </summary>
	[Flags]
	internal enum ZipDOSAttributes : uint
	{
		[ComVisible(false)]
		Normal = 0,
		[ComVisible(false)]
		ReadOnly = 1,
		[ComVisible(false)]
		Hidden = 2,
		[ComVisible(false)]
		System = 4,
		[ComVisible(false)]
		Volume = 8,
		[ComVisible(false)]
		Directory = 16,
		[ComVisible(false)]
		Archive = 32,
		[ComVisible(false)]
		Compressed = 2048
	}

	/// <summary>
	/// Bits 1 and 2 hold the compression level, so read it as flags &amp; CompLevelMask: for 0x0B,
	/// 0x0B &amp; 6 = 2, which is MaxCompLevel. NormalCompLevel is 0, so a HasFlag test for it is
	/// always true. UsefulBitsMask, 0x1FFF, keeps the low 13 bits.
	/// </summary>
	[Flags]
	internal enum ZipGeneralBitFlags : ushort
	{
		[ComVisible(false)]
		Encrypted = 1,
		[ComVisible(false)]
		NormalCompLevel = 0,
		[ComVisible(false)]
		MaxCompLevel = 2,
		[ComVisible(false)]
		LowCompLevel = 4,
		[ComVisible(false)]
		LowestCompLevel = 6,
		[ComVisible(false)]
		CompLevelMask = 6,
		[ComVisible(false)]
		DescriptorHeader = 8,
		[ComVisible(false)]
		UsefulBitsMask = 8191
	}

	[Flags]
	internal enum ZipInternalFlags : ushort
	{
		[ComVisible(false)]
		TextFile = 1
	}

	/// <summary>
	/// The high byte holds the host OS and the low byte the version times ten, joined by OR:
	/// OsWin32 | VerZip64 = 0x0B00 | 45 = 2861, meaning version 4.5.
	/// </summary>
	[Flags]
	internal enum ZipVersionField : ushort
	{
		[ComVisible(false)]
		OsDos = 0,
		[ComVisible(false)]
		OsWin32 = 2816,
		[ComVisible(false)]
		VerAny = 10,
		[ComVisible(false)]
		VerRecent = 20,
		[ComVisible(false)]
		VerDeflate64 = 21,
		[ComVisible(false)]
		VerZip64 = 45
	}
}
