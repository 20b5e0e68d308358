/*
 * Shared patching values; PatchHeaderSize is 8, the size of the UInt64 offset that opens a patch
 * file.
 */
using System;

namespace GarneVio.Business.Backuper.Patching
{
	public class PatchingConstants
	{
		public const int PatchZipLevel = 5;

		public const float PatchSizeBoundary = 0.66f;

        public const byte PatchHeaderSize = sizeof(UInt64);
	}
}
