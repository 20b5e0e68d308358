/*
 * Raised when a file transfer fails, carrying the localized FILE_TRANSFER_ERROR text.
 */
using System;
using GarneVio.Resources;

namespace GarneVio.Business.Backuper.Transfer
{
	public class TransferException: ApplicationException
	{
		public TransferException() : base(ResourceStrings.GetString("FILE_TRANSFER_ERROR"))
		{
		}
	}
}
