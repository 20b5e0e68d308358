/*
 * Declares the bit flags that message-sending helpers take; values combine with | and Default adds
 * no bits.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

using MAPI33;
using MAPI33.MapiTypes;
using MAPI33.MapiStructures;
using MAPI33.MapiCodePage;
using MAPI33.Clsid;
using MAPI33.NamedProps.Outlook;
using MAPI33.NamedProps.Exchange;

using __MAPI33__INTERNALS__;

#pragma warning disable 1591

namespace MAPI33.Helpers 
{
	public abstract class Message
	{
		/// <summary>
		/// For example, CopyToSentItems | RequestDeliveryReport is 0x11. UseDn has the same value,
		/// 0x1000, as Profile.FLAGS.UseDn.
		/// </summary>
		[System.FlagsAttribute()]
		public enum SendFlags : uint
		{
			UseDefaultProfile       = 0x00000008,
			Default                 = 0x00000000,
			UseDn                   = 0x00001000,
			RequestReadReceiptReport= 0x00000040,
			RequestNonDeliveryReport= 0x00000020,
			RequestDeliveryReport   = 0x00000010,
			BodyIsRTF               = 0x00000004,
			DeleteAfterSubmit       = 0x00000002,
			CopyToSentItems         = 0x00000001
		}
	}
}
#pragma warning restore 1591
