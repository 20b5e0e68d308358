/*
 * Converts between DateTime and two packed formats: the 16-bit DOS date and time pair, and a
 * 32-bit count of seconds since 1970. The static methods keep no state and share only the mask
 * constants. Within the ranges each format can hold, each pair of methods undoes the other.
 */
using System;
using System.Runtime.InteropServices;

namespace Xceed.Utils.Dates
{
  internal sealed class Dates
  {
    /// <summary>
    /// The date word packs the day in bits 0-4, the month in bits 5-8 and the years since 1980 in
    /// bits 9-15. The time word packs the seconds divided by two in bits 0-4, the minutes in bits
    /// 5-10 and the hours in bits 11-15.
    /// </summary>
    private const ushort DayMask = 0x1f;
    private const ushort MonthMask = (15 << 5);
    private const ushort YearMask = (127 << 9);

    private const ushort SecondsMask = 0x1f;
    private const ushort MinutesMask = (63 << 5);
    private const ushort HoursMask = (31 << 11);

    /// <summary>
    /// Encodes 1 January 1980 (value 33), the earliest date the format can hold.
    /// </summary>
    [ComVisible(false)]
    public const ushort DosDateMinValue = 1 | (1 << 5);

    [ComVisible(false)]
    public const ushort DosTimeMinValue = 0;

    /// <summary>
    /// A zero day or month in the date word makes the DateTime constructor throw.
    /// </summary>
    [ComVisible(false)]
    public static DateTime FromDosDateTime(ushort dosDate, ushort dosTime)
    {
      int day = dosDate & DayMask;
      int month = (dosDate & MonthMask) >> 5;
      int year = ((dosDate & YearMask) >> 9) + 1980;

      int hour = (dosTime & HoursMask) >> 11;
      int minute = (dosTime & MinutesMask) >> 5;
      int second = checked((dosTime & SecondsMask) * 2);

      return new DateTime(year, month, day, hour, minute, second);
    }

    [ComVisible(false)]
    public static void ToDosDateTime(DateTime dateTime, out ushort dosDate, out ushort dosTime)
    {
      // Earlier dates can't be encoded, so they are clamped to midnight on 1 January 1980.
      if (dateTime.Year < 1980)
      {
        dosDate = Dates.DosDateMinValue;
        dosTime = Dates.DosTimeMinValue;
        return;
      }

      dosDate = 0;
      dosTime = 0;

      // For 15 March 2024: (44 << 9) | (3 << 5) | 15 = 22639. Years after 2107 don't fit, and the
      // checked cast throws OverflowException.
      dosDate = checked((ushort)(dosDate | (ushort)((dateTime.Year - 1980) << 9)));
      dosDate = checked((ushort)(dosDate | (ushort)(dateTime.Month << 5)));
      dosDate = checked((ushort)(dosDate | (ushort)dateTime.Day));

      dosTime = checked((ushort)(dosTime | (ushort)(dateTime.Hour << 11)));
      dosTime = checked((ushort)(dosTime | (ushort)(dateTime.Minute << 5)));
      // Seconds are halved, so 37 is stored as 18 and reads back as 36.
      dosTime = checked((ushort)(dosTime | (ushort)(dateTime.Second / 2)));
    }

    [ComVisible(false)]
    public static DateTime FromUnixDateTime(uint unixDateTime)
    {
      // Converts seconds to 100-nanosecond ticks and adds the tick count from 1601 to 1970, giving
      // a file time; FromFileTime then returns local time.
      return DateTime.FromFileTime((unixDateTime * 10000000L) + 116444736000000000);
    }

    [ComVisible(false)]
    public static uint ToUnixDateTime(DateTime dateTime)
    {
      long fileTime = dateTime.ToFileTime();

      // ToFileTime converts local time to UTC ticks since 1601, so any time before 1970 returns 0.
      if (fileTime < 116444736000000000)
        return 0;

      fileTime = checked(fileTime - 116444736000000000);
      fileTime /= 10000000;

      // Keeps the low 32 bits, so second counts beyond the uint range wrap.
      return (uint)(fileTime & 0xffffffff);
    }

  } // class Dates
} // namespace Xceed.Utils.Dates
