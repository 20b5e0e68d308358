/*
 * Declares a serializable ApplicationException subtype whose four constructors only pass their
 * arguments on to the base class and add no fields of their own.
 */
using System;
using System.Runtime.Serialization;


namespace GarneVio.Plugins.Common.Exceptions {
	[Serializable]
	public class PluginNotInitializedException : ApplicationException {
		public PluginNotInitializedException() {
			return;
		}
		
		public PluginNotInitializedException(string message)
			: base(message) {
			return;
		}
		
		public PluginNotInitializedException(string message, Exception innerException)
			: base(message, innerException) {
			return;
		}
		
		/// <summary>
		/// The base class rebuilds the message and inner exception from the serialized data during
		/// deserialization.
		/// </summary>
		public PluginNotInitializedException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
			return;
		}
	}
}
