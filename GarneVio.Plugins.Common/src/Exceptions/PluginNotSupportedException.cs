/*
 * Declares a second serializable ApplicationException subtype, built the same way: every
 * constructor forwards to the base, and the type keeps no state beyond what Exception holds.
 */
using System;
using System.Runtime.Serialization;


namespace GarneVio.Plugins.Common.Exceptions {
	[Serializable]
	public class PluginNotSupportedException : ApplicationException {
		public PluginNotSupportedException() {
			return;
		}
		
		public PluginNotSupportedException(string message)
			: base(message) {
			return;
		}
		
		public PluginNotSupportedException(string message, Exception innerException)
			: base(message, innerException) {
			return;
		}
		
		/// <summary>
		/// Used during deserialization; the base class restores the message and inner error from
		/// info.
		/// </summary>
		public PluginNotSupportedException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
			return;
		}
	}
}
