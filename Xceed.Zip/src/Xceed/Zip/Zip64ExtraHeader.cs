/*
 * Reads and writes the Zip64 extra field (header ID 1). It carries 64-bit values for header fields
 * that are at their 32-bit or 16-bit maximum. Read consumes one slot per saturated value in a
 * fixed order: uncompressed size, then compressed size, then offset and disk for central headers
 * only. Write applies the same tests to choose what to emit and returns the payload length.
 */
using System;
using System.IO;
using Xceed.Utils.Exceptions;
using System.Runtime.InteropServices;

namespace Xceed.Zip
{
	internal class Zip64ExtraHeader : ExtraHeader
	{
		[ComVisible( false )]
		public const short Zip64Signature = 1;

		public Zip64ExtraHeader() : base( Zip64Signature )
		{
		}

		[ComVisible( false )]
		public override bool Volatile
		{
			[ComVisible( false )]
			get
			{
				return true;
			}
		}

		[ComVisible( false )]
		public override ExtraHeader CreateInstance( ItemHeader header )
		{
			// Values go straight into the ItemHeader and none are kept here, so one instance
			// serves every header.
			return this;
		}

		[ComVisible( false )]
		public override bool Read( ItemHeader header, 
			byte[] data, int offset, int size, bool fromCentralHeader )
		{
			if( header == null )
				throw new ArgumentNullException( "header" );

			if( data == null )
				throw new ArgumentNullException( "data" );

			if( ( offset < 0 ) || ( offset > data.Length ) )
				ExceptionHelper.ThrowArgumentOutOfRangeException( "offset", offset, "The offset is out of range." );

			// The checked addition turns an int overflow of offset plus size into an
			// OverflowException instead of a wrapped sum.
			if( ( size < 0 ) || ( checked( offset + size ) > data.Length ) )
				ExceptionHelper.ThrowArgumentOutOfRangeException( "size", size, "The size is out of range." );

			bool foundOriginalSize = ( header.UncompressedSize >= 0xffffffff ) || 
				( ( header.CompressedSize >= 0xffffffff ) && !fromCentralHeader );

			// Local headers carry both sizes together, while central headers carry only the
			// saturated ones. For example, a central header with an uncompressed size of
			// 0xffffffff and a compressed size of 5000 reads just one 8-byte slot.
			bool foundCompressedSize = ( header.CompressedSize >= 0xffffffff ) || 
				( foundOriginalSize && !fromCentralHeader );

			if( foundOriginalSize )
			{
				if( size < 8 )
					throw new InvalidZipStructureException( "The Zip64 extra header's reported size is too small." );

				// With a data descriptor, the sizes are not taken from this field, but the 8 bytes
				// are still skipped so the later slots stay aligned.
				if( header.HasDescriptorHeader != true )
					header.UncompressedSize = checked( ( long )BitConverter.ToUInt64( data, offset ) );

				size -= 8;
				offset += 8;
			}

			if( foundCompressedSize )
			{
				if( size < 8 )
					throw new InvalidZipStructureException( "The Zip64 extra header's reported size is too small." );

				if( header.HasDescriptorHeader != true )
					header.CompressedSize = checked( ( long )BitConverter.ToUInt64( data, offset ) );

				size -= 8;
				offset += 8;
			}

			if( fromCentralHeader )
			{
				if( header.LocalHeaderOffset >= 0xffffffff )
				{
					if( size < 8 )
						throw new InvalidZipStructureException( "The Zip64 extra header's reported size is too small." );

					// The checked conversion throws OverflowException for a stored value above
					// long.MaxValue.
					header.LocalHeaderOffset = checked( ( long )BitConverter.ToUInt64( data, offset ) );
					size -= 8;
					offset += 8;
				}

				if( header.LocalHeaderDisk >= 0xffff )
				{
					if( size < 4 )
						throw new InvalidZipStructureException( "The Zip64 extra header's reported size is too small." );

					header.LocalHeaderDisk = BitConverter.ToUInt32( data, offset );
					size -= 4;
					offset += 4;
				}
			}

			// Any bytes left after the expected slots are ignored.
			return true;
		}//Read

		[ComVisible( false )]
		public override short Write( ItemHeader header, BinaryWriter writer, bool forCentralHeader )
		{
			if( header == null )
				throw new ArgumentNullException( "header" );

			if( writer == null )
				throw new ArgumentNullException( "writer" );

			bool hasOriginalSize = ( header.UncompressedSize >= 0xffffffff );
			bool hasCompressedSize = ( header.CompressedSize >= 0xffffffff );

			if( !forCentralHeader )
			{
				// If only one size needs 64 bits, a local header still writes both, matching what
				// Read expects. For example, an uncompressed size of 0x100000000 with a compressed
				// size of 0x80000000 gives a 16-byte payload.
				if( ( hasOriginalSize != hasCompressedSize ) )
					hasCompressedSize = hasOriginalSize = true;
			}

			bool hasOffset = ( forCentralHeader && ( header.LocalHeaderOffset >= 0xffffffff ) );
			bool hasDisk = ( forCentralHeader && ( header.LocalHeaderDisk >= 0xffff ) );

			int size = ( ( ( ( ( hasOriginalSize ? 8 : 0 ) +
				( hasCompressedSize ? 8 : 0 ) ) +
				( hasOffset ? 8 : 0 ) ) +
				( hasDisk ? 4 : 0 ) ) );

			// When no value is saturated, no field is written at all.
			if( size == 0 )
				return 0;

			// The license check runs only when a field will actually be written.
			Licenser.VerifyLicense(FeatureID.Zip64);

			writer.Write( Signature );
			writer.Write( unchecked( ( ushort )size ) );

			if( hasOriginalSize )
				writer.Write( unchecked( ( ulong )header.UncompressedSize ) );

			if( hasCompressedSize )
				writer.Write( unchecked( ( ulong )header.CompressedSize ) );

			if( hasOffset )
				writer.Write( unchecked( ( ulong )header.LocalHeaderOffset ) );

			if( hasDisk )
				writer.Write( header.LocalHeaderDisk );

			// The returned length covers the values only, not the ID and length just written.
			return unchecked( ( short )size );
		}
	}
}
