using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace GarneVio.DomainObjects.ScheduleTime
{
	[Serializable]
	[XmlType(TypeName = "Time")]
	[ComVisible(false)]
	public class TimeDo
	{
		private int _hour;
		private int _minute;

		/// <summary>
		/// Initializes a new instance of the <see cref="TimeDo"/> class.
		/// </summary>
		public TimeDo()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TimeDo"/> class.
		/// </summary>
		/// <param name="hour">The hour.</param>
		/// <param name="minute">The minute.</param>
		public TimeDo(int hour, int minute)
		{
			Hour = hour;
			Minute = minute;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TimeDo"/> class.
		/// </summary>
		public TimeDo(DateTime dateTime)
			: this(dateTime.Hour, dateTime.Minute)
		{

		}

		/// <summary>
		/// Gets or sets the hour.
		/// </summary>
		/// <value>The hour.</value>
		[XmlAttribute("Hour")]
		[ComVisible(false)]
		public int Hour
		{
			[ComVisible(false)]
			get => _hour;
			[ComVisible(false)]
			set => _hour = value;
		}

		/// <summary>
		/// Gets or sets the minute.
		/// </summary>
		/// <value>The minute.</value>
		[XmlAttribute("Minute")]
		[ComVisible(false)]
		public int Minute
		{
			[ComVisible(false)]
			get => _minute;
			[ComVisible(false)]
			set => _minute = value;
		}

		/// <summary>
		/// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
		/// </summary>
		/// <param name="obj">The object to compare with the current object.</param>
		/// <returns><c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
		[ComVisible(false)]
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != GetType()) return false;
			return Equals((TimeDo)obj);
		}

		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. </returns>
		[ComVisible(false)]
		public override int GetHashCode()
		{
			return (Hour * 397) ^ Minute;
		}

		/// <summary>
		/// Implements the ==.
		/// </summary>
		/// <param name="left">The left.</param>
		/// <param name="right">The right.</param>
		/// <returns>The result of the operator.</returns>
		[ComVisible(false)]
		public static bool operator ==(TimeDo left, TimeDo right)
		{
			return Equals(left, right);
		}

		/// <summary>
		/// Implements the !=.
		/// </summary>
		/// <param name="left">The left.</param>
		/// <param name="right">The right.</param>
		/// <returns>The result of the operator.</returns>
		[ComVisible(false)]
		public static bool operator !=(TimeDo left, TimeDo right)
		{
			return !Equals(left, right);
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>A <see cref="System.String" /> that represents this instance.</returns>
		[ComVisible(false)]
		public DateTime GetDateTime()
		{
			return DateTime.Today.AddHours(Hour).AddMinutes(Minute);
		}

		[ComVisible(false)]
		public override string ToString()
		{
			DateTime time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, Hour, Minute, 0);
			return time.ToString("t");
		}

		private bool Equals(TimeDo other)
		{
			return Hour == other.Hour && Minute == other.Minute;
		}
	}
}
