/*
 * Persists a ReportEvents collection through the reflection settings framework. The attributes
 * place it in the common Reports.xml under the GarneVio/Reports path, not per project, with each
 * event stored as an "Event" element of type ReportEvent. SaveReports and LoadReports each wrap
 * the caller's collection in a new settings object and call the base Save or Load on it.
 */
using GarneVio.Reflection.Facade;
using GarneVio.Reflection.Serialization;
using GarneVio.Reflection.Serialization.Specific;
using GarneVio.Reflection.Settings;

namespace GarneVio.Business.Reporter
{
	[ClassStorage(ReflectingMembers.All, Placement = StoragePlacement.Common)]
	[XmlClassStorage("Reports.xml", "GarneVio/Reports", RelativePerProject = false)]
	class ReportSettings: BaseSettings
	{
		#region Variables

		[ElementStorage("Event", "GarneVio.Business.Reporter.ReportEvent, GarneVio.Business")]
		private readonly ReportEvents Events;

		#endregion

		#region Constructors

		public ReportSettings(ReportEvents events)
			: base("GarneVio.Business.Reporter.ReportSettings")
		{
			Events = events;
		}

		#endregion Constructors

		#region Public members

		public static void SaveReports(ReportEvents events)
		{
			new ReportSettings(events).Save();
		}

		public static void LoadReports(ReportEvents events)
		{
			new ReportSettings(events).Load();
		}
		#endregion Public members
	}
}
