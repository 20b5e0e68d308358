/*
 * Declares the checksum kinds and the event-handler signatures that streams use to report closing,
 * reading, writing and general notifications.
 */
using System;
using System.Runtime.InteropServices;

namespace Xceed.Utils.Streams
{
	internal enum ChecksumType
	{
		[ComVisible(false)]
		Adler32,
		[ComVisible(false)]
		CRC32
	}

	internal delegate void ClosingStreamEventHandler(object sender, EventArgs args);
	/// <summary>
	/// Reading and writing share the DataNotifyStreamArgs payload.
	/// </summary>
	internal delegate void ReadingFromStreamEventHandler(object sender, DataNotifyStreamArgs args);
	internal delegate void WritingToStreamEventHandler(object sender, DataNotifyStreamArgs args);
	internal delegate void NotifyStreamEventHandler(object sender, NotifyStreamArgs args);
}
