/*
 * Holds a recurrence pattern and a recurrence range for a task or appointment. AdjustDates is the
 * only place the two meet: it asks the pattern to move the range's start date forward to the first
 * day the pattern allows. Patterns that do not override AdjustStartDate leave the start unchanged,
 * so for them the fields only carry settings. Range constructors strip the time of day from the
 * dates they are given.
 */
using System;

namespace MAPI33.Helpers.Outlook
{
	/// <summary>
	/// Used to Create Recurring Tasks And Appointments
	/// </summary>
	[Serializable()]
	public sealed class OutlookRecurrence
	{
		#region Public Structure/Fields 
		/// <summary>
		/// Holds the Pattern of the Appoitment/Task
		/// </summary>
		public RecurrencePattern Pattern;

		/// <summary>
		/// Holds the Range of the appointment/Task
		/// </summary>
		public RecurrenceRange Range;
		#endregion

		/// <summary>
		/// Get's the byte stream that defines the Outlook Recurrence Behavior
		/// </summary>
		public byte[] Set() 
		{
			return null;
		}

		public void AdjustDates() 
		{
			// Both parts must be set; if either is null the range start is left as it is. Example:
			// a DailyWeekday pattern with a range starting on a Saturday moves the start to the
			// following Monday.
			if(Pattern!=null && Range!=null)
				Range.Start = Pattern.AdjustStartDate(Range.Start);
		}

		#region RecurrencePatterns
		public abstract class RecurrencePattern 
		{
			/// <summary>
			/// Default hook: returns the date unchanged, which is what every pattern without its
			/// own override gets.
			/// </summary>
			internal virtual DateTime AdjustStartDate(DateTime Start) 
			{
				return Start;
			}
		}

		public class DailyWeekday : RecurrencePattern 
		{
			internal override DateTime AdjustStartDate(DateTime Start) 
			{
				// Steps forward one day at a time past weekend days, so at most two steps:
				// Saturday to Sunday to Monday.
				while(Start.DayOfWeek==DayOfWeek.Saturday || Start.DayOfWeek==DayOfWeek.Sunday) 
					Start=Start.AddDays(1);
				return Start;
			}
		}

		public class WeeklyEveryNWeeks : RecurrencePattern 
		{
			public int Weeks;
			public bool Sunday;
			public bool Monday;
			public bool Tuesday;
			public bool Wednesday;
			public bool Thursday;
			public bool Friday;
			public bool Saturday;

			internal override DateTime AdjustStartDate(DateTime Start) 
			{
				// Without this guard a pattern with no day flag set would loop forever; in that
				// case the start is returned unchanged. Otherwise it advances until the weekday
				// has its flag set, at most six steps. Example: only Wednesday set and a Friday
				// start gives the next Wednesday, five days later. Weeks plays no part here.
				if(Sunday || Monday || Tuesday || Wednesday || Thursday || Friday || Saturday) 
					while(
						(Start.DayOfWeek==DayOfWeek.Sunday && !Sunday) ||
						(Start.DayOfWeek==DayOfWeek.Monday && !Monday) ||
						(Start.DayOfWeek==DayOfWeek.Tuesday && !Tuesday) ||
						(Start.DayOfWeek==DayOfWeek.Wednesday && !Wednesday) ||
						(Start.DayOfWeek==DayOfWeek.Thursday && !Thursday) ||
						(Start.DayOfWeek==DayOfWeek.Friday && !Friday) ||
						(Start.DayOfWeek==DayOfWeek.Saturday && !Saturday))
						Start=Start.AddDays(1);
				return Start;
			}
		}
		#endregion

		#region RecurrenceRanges
		public abstract class RecurrenceRange 
		{
			public DateTime Start;

			public RecurrenceRange(DateTime start) 
			{
				// Date drops the time of day, so every range starts at midnight, and AddDays in
				// the patterns keeps it there.
				Start=start.Date;
			}
		}

		public class NoEnd: RecurrenceRange 
		{
			public NoEnd(DateTime start) : base(start) {}
		}

		public class EndAfterNOccurences : RecurrenceRange 
		{
			public int Occurences;

			public EndAfterNOccurences(DateTime start, int occurences) : base(start) 
			{
				Occurences=occurences;
			}
		}

		public class EndBy : RecurrenceRange 
		{
			public DateTime End;

			public EndBy(DateTime start, DateTime end) : base(start) 
			{
				// The end date is truncated to midnight the same way as the start.
				End=end.Date;
			}
		}
		#endregion

		#region unused Recurrencepatterns
		public class DailyEveryNDays : RecurrencePattern 
		{
			public int Days;
		}

		public class DailyRegenerate : RecurrencePattern 
		{
			public int DaysAfterComplete;
		}

		public class MonthlyDayOfWeekOfEveryNMonths : RecurrencePattern 
		{
			public enum EventDaysType
			{
				First = 1,
				Second = 2,
				Third = 3,
				Fourth = 4,
				Last = 5
			}

			public enum EventDaysMask 
			{
				Sunday		= 1,
				Monday		= 2,
				Tuesday		= 4,
				Wednesday	= 8,
				Thursday	= 16,
				Friday		= 32,
				Saturday	= 64,
				/// <summary>
				/// 127 sets all seven day bits.
				/// </summary>
				Day			= 127,
				/// <summary>
				/// 62 is Monday through Friday: 2+4+8+16+32.
				/// </summary>
				Weekday		= 62,
				/// <summary>
				/// 65 is Sunday plus Saturday: 1+64.
				/// </summary>
				WeekandDay	= 65,
			}

			public EventDaysType Edt;
			public EventDaysMask Edm;
			public int Months;
		}

		public class MonthlyDayXOfEveryNMonths : RecurrencePattern 
		{
			public int Day;
			public int Months;
		}

		public class MonthlyRegenerate : RecurrencePattern 
		{
			public int MonthAfterComplete;
		}

		public class WeeklyRegenerate : RecurrencePattern 
		{
			public int WeeksAfterComplete;
		}

		public class YearlyDayOfWeekOfMonth : RecurrencePattern 
		{
			public enum EventDaysType
			{
				First = 1,
				Second = 2,
				Third = 3,
				Fourth = 4,
				Last = 5
			}

			public enum EventDaysMask 
			{
				Sunday		= 1,
				Monday		= 2,
				Tuesday		= 4,
				Wednesday	= 8,
				Thursday	= 16,
				Friday		= 32,
				Saturday	= 64,
				Day			= 127,
				Weekday		= 62,
				WeekandDay	= 65,
			}

			public enum Months
			{
				January		= 1,
				February	= 2,
				March		= 3,
				April		= 4,
				May			= 5,
				June		= 6,
				Jule		= 7,
				August		= 8,
				September	= 9,
				October		= 10,
				November	= 11,
				December	= 12
			}

			public EventDaysType Edt;
			public EventDaysMask Edm;
			public Months Month;
		}

		public class YearlyEveryDate	: RecurrencePattern 
		{
			public enum Months
			{
				January		= 1,
				February	= 2,
				March		= 3,
				April		= 4,
				May			= 5,
				June		= 6,
				Jule		= 7,
				August		= 8,
				September	= 9,
				October		= 10,
				November	= 11,
				December	= 12
			}

			public Months Month;
			public int Day;
		}

		public class YearlyRegenerate : RecurrencePattern 
		{
			public int YearAfterComplete;
		}
		#endregion
	}
}
