/*
 * List of log events serialized under an Events root; its indexer hides the base one as read-only.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GarneVio.KnownObjects
{
	[Serializable]
	[XmlRoot("Events")]
	public class LogEvents : List<LogEvent>
	{
		public new LogEvent this[int index]
		{
			get { return base[index]; }
		}
	}
}
