/*
 * Exception whose message is the localized INVALID_PATCH_BLOCK text, formatted with the given
 * block number.
 */
using System;

using GarneVio.Client.Shared.Text;
using GarneVio.Resources;

namespace GarneVio.Business.Backuper.Patching
{
	public class InvalidPatchBlockException : ApplicationException
	{
		public InvalidPatchBlockException(int blockNumber) : base(MessageFormat.DoFormat(ResourceStrings.GetString("INVALID_PATCH_BLOCK"), blockNumber))
		{		
		}
	}
}
