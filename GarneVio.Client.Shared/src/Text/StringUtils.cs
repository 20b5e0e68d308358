/*
 * Static helpers for splitting a string around a substring, hex-escaping URI text, removing
 * surrounding quotes, converting between strings and byte arrays, searching arrays with optional
 * case folding, and formatting times and sizes for display. BytesToString and StringToBytes use
 * two bytes per character, high byte first, and undo each other. BytesToArray instead reads low
 * byte first and splits on NUL characters. Size formatting uses binary multiples of 1024.
 */
using System;
using System.Text;
using System.Collections;

using GarneVio.Client.Shared.Text;

namespace GarneVio.Client.Shared.Text
{
  /// <summary>
  /// Utility class for strings.
  /// </summary>
  public sealed class StringUtils
  {
    /// <summary>
    /// Binary units, so "KB" means 1024 bytes and "MB" means 1,048,576 bytes.
    /// </summary>
    public const long Kilo = 1024;
    public const long Mega = Kilo * Kilo;

    /// <summary>
    /// Returns the part of a string "str" before the first occurrance of subString "subStr".
    /// </summary>
    /// <param name="subStr">sub string</param>
    /// <param name="str">string</param>
    /// <returns></returns>
    public static string CopyBefore(string subStr, string str)
    {
      // IndexOf(string) compares by current culture; an empty subStr is found at 0, which gives an
      // empty result.
      int pos = str.IndexOf(subStr);
      if (pos >= 0)
      {
        return str.Substring(0, pos);
      }
      else
      {
        // Not found also returns empty, the same result as a match at position 0.
        return string.Empty;
      }
    }

    /// <summary>
    /// Returns the part of a string "str" after the first occurrance of subString "subStr".
    /// </summary>
    /// <param name="subStr">sub string</param>
    /// <param name="str">string</param>
    /// <returns></returns>
    public static string CopyAfter(string subStr, string str)
    {
      int pos = str.IndexOf(subStr);
      if (pos >= 0)
      {
        // The length is whatever follows the match: for "key=value" with "=", pos is 3, so
        // Substring(4, 9 - 1 - 3 = 5) gives "value".
        return str.Substring(pos + subStr.Length, str.Length - subStr.Length - pos);
      }
      else
      {
        return string.Empty;
      }
    }

    /// <summary>
    /// Returns the parts of a string before and after the first occurrance of subString "subStr".
    /// </summary>
    /// <param name="subStr">sub string</param>
    /// <param name="str">string</param>
    /// <param name="before">the part of string before the first occurance</param>
    /// <param name="after">the part of string after the first occurance</param>
    /// <returns></returns>
    public static void CopyBeforeAndAfter(string subStr, string str, out string before, out string after)
    {
      int pos = str.IndexOf(subStr);
      // If the substring is not found, both outputs are empty.
      before = pos<0 ? string.Empty : str.Substring(0, pos);
      after = pos<0 ? string.Empty : str.Substring(pos + subStr.Length, str.Length - subStr.Length - pos);
    }

    /// <summary>
    /// Escapes a string.
    /// </summary>
    /// <param name="uri">string</param>
    /// <returns></returns>
    public static string EscapeUriString(string uri)
    {
      StringBuilder buffer = new StringBuilder(uri.Length);
      for (int i = 0; i < uri.Length; i++)
      {
        // Every character is escaped, so 'a' becomes "%61"; Uri.HexEscape throws for characters
        // above 0xFF.
        buffer.Append(Uri.HexEscape(uri[i]));
      }
      return buffer.ToString();
    }

    /// <summary>
    /// Unescapes a string.
    /// </summary>
    /// <param name="uri">string</param>
    /// <returns></returns>
    public static string UnescapeUriString(string uri)
    {
      StringBuilder buffer = new StringBuilder(uri.Length);
      for (int i = 0; i < uri.Length; )
      {
        // HexUnescape moves i forward by three for a %XX sequence and by one otherwise, which is
        // why the loop has no increment.
        buffer.Append(Uri.HexUnescape(uri, ref i));
      }
      return buffer.ToString();
    }

    /// <summary>
    /// Converts array of strings to one string.
    /// </summary>
    /// <param name="array">array of strings</param>
    /// <returns></returns>
    public static string StringArrayToString(string[] array)
    {
      StringBuilder buffer = new StringBuilder();
      // The first item is added bare and later items get a leading "\n", so there is no trailing
      // newline; an empty array gives "".
      string format = "{0}";
      foreach(string item in array)
      {
        buffer.Append(MessageFormat.DoFormat(format, item));
        format = "\n{0}";
      }
      return buffer.ToString();
    }

    /// <summary>
    /// Removes quotations from string.
    /// </summary>
    /// <param name="line">string</param>
    /// <returns></returns>
    public static string RemoveQuotations(string line)
    {
      if (string.IsNullOrEmpty(line))
      {
        return line;
      }

      // Whitespace is trimmed first, and at most one quote is removed from each end: `  "abc"  `
      // becomes abc.
      line = line.Trim();
      string quote = StringConstants.DOUBLE_QUOTE_STRING;

      if (line.StartsWith(quote))
      {
        line = line.Remove(0, quote.Length);
      }

      if (line.EndsWith(quote))
      {
        line = line.Remove(line.Length - quote.Length, quote.Length);
      }

      return line;
    }

    /// <summary>
    /// Converts array of strings to ArrayList of strings.
    /// </summary>
    /// <param name="strings">array of strings</param>
    /// <param name="list">ArrayList of strings</param>
    /// <returns></returns>
    public static void StringArrayToList(string[] strings, ArrayList list)
    {
      // The list is cleared first, and null or empty items are skipped.
      list.Clear();
      foreach(string item in strings)
      {
        if (!string.IsNullOrEmpty(item))
        {
          list.Add(item);
        }
      }
    }

    /// <summary>
    /// Converts array of bytes to one string.
    /// </summary>
    /// <param name="bytes">array of bytes (8 bit).</param>
    /// <returns></returns>
    public static string BytesToString(byte[] bytes)
    {
      StringBuilder buffer = new StringBuilder();
      // Takes byte pairs high byte first, so {0x00, 0x41} gives 'A'; a trailing odd byte is
      // ignored.
      for (int i = 0; i < bytes.Length - 1; i += 2)
      {
        char ch = (char)((bytes[i] << 8) + bytes[i + 1]);
        buffer.Append(ch);
      }
      return buffer.ToString();
    }

    /// <summary>
    /// Converts array of bytes to array of strings.
    /// </summary>
    /// <param name="bytes">array of bytes</param>
    /// <param name="unicode">treats array as having 16-bit or 8-bit character codes</param>
    /// <returns></returns>
    public static string[] BytesToArray(byte[] bytes, bool unicode)
    {
      ArrayList result = new ArrayList();
      StringBuilder item = new StringBuilder();
      char ch;
      int i = 0;
      for (; i < bytes.Length - (unicode ? 1 : 0); i += unicode ? 2 : 1)
      {
        // In 8-bit mode each byte is one character. In 16-bit mode bytes are read in pairs: when
        // the high byte is zero only the first byte is used; otherwise the pair is read low byte first.
        if (!unicode || bytes[i + 1] == 0)
        {
          ch = (char)bytes[i];
        }
        else
        {
          ch = (char)((bytes[i + 1] << 8) + bytes[i]);
        }

        // A NUL ends the current string, and an empty string (two NULs in a row) ends the whole
        // list, so "a\0b\0\0" gives ["a", "b"]; text after the last NUL is dropped.
        if (ch == 0)
        {
          if (string.IsNullOrEmpty(item.ToString()))
          {
            break;
          }
          result.Add(item.ToString());
          item = new StringBuilder();
        }
        else
        {
          item.Append(ch);
        }
      }

      // Copies the collected items into a string array; none of them is null.
      string[] array = new string[result.Count];
      i = 0;
      foreach(object value in result)
      {
        array[i++] = (value == null ? string.Empty : value.ToString());
      }

      return array;
    }

    /// <summary>
    /// Converts string to array of bytes
    /// </summary>
    /// <param name="value">string</param>
    /// <returns>array of bytes</returns>
    public static byte[] StringToBytes(string value)
    {
      byte[] result;
      
      // Two bytes per character, high byte first, which BytesToString reverses.
      result = new byte[value.Length * 2];

      for (int i = 0; i < value.Length; i++)
      {
        char ch = value[i];
        result[2*i] = (byte)(ch >> 8);
        result[2*i + 1] = (byte)ch;
      }

      return result;
    }

    /// <summary>
    /// Searches for the first index of the specified string in the array of strings.
    /// </summary>
    /// <param name="strings">array of strings</param>
    /// <param name="value">string to compare</param>
    /// <param name="ignoreCase">specifies if the search should be case-sensitive or not</param>
    /// <returns>index of the first ocurrance if any, -1 otherwise</returns>
    public static int IndexOfString(string[] strings, string value, bool ignoreCase)
    {
      int result = -1;
      for (int i = 0; i < strings.Length; i++)
      {
        if (ignoreCase)
        {
          // Upper-cases both sides using the current culture; a null array element throws in this
          // branch.
          if (strings[i].ToUpper() != value.ToUpper())
          {
            continue;
          }
        }
        else
        {
          if (strings[i] != value)
          {
            continue;
          }
        }

        result = i;
        break;
      }

      return result;
    }

    /// <summary>
    /// Checks if the array of string contains string value.
    /// </summary>
    /// <param name="strings">array of strings</param>
    /// <param name="value">string to compare</param>
    /// <param name="ignoreCase">specifies if the search should be case-sensitive or not</param>
    /// <returns></returns>
    public static bool ContainString(string[] strings, string value, bool ignoreCase)
    {
      return (IndexOfString(strings, value, ignoreCase) >= 0);
    }

    /// <summary>
    /// Converts the string representation of an object to string.
    /// </summary>
    /// <param name="obj">input object</param>
    /// <returns>string representation</returns>
    public static string ObjectToString(object obj)
    {
      // A null obj throws here; the type must match exactly, so any other type reaches the
      // exception below.
      Type type = obj.GetType();
      string value;
      
      if (type == typeof(String))
      {
        value = (string)obj;
      }
      else if (type == typeof(string[]))
      {
        StringBuilder buffer = new StringBuilder();
        string[] strings = (string[])obj;
        
        foreach(string str in strings)
        {
          buffer.Append(str);
          buffer.Append(StringConstants.END_LINE);
        }
        // Removes the trailing CRLF, so {"a", "b"} becomes "a\r\nb".
        if (buffer.Length >= StringConstants.END_LINE.Length)
        {
          buffer.Remove(buffer.Length - StringConstants.END_LINE.Length, StringConstants.END_LINE.Length);
        }
        value = buffer.ToString();
      }
      else if (type == typeof(byte[]))
      {
        value = BytesToString((byte[])obj);
      }
      else if (type == typeof(int))
      {
        value = Convert.ToString((int)obj);
      }
      else if (type == typeof(long))
      {
        value = Convert.ToString((long)obj);
      }
      else
      {
        throw new Exception("Error: trying to read value of unknown type");
      }
      
      return value;
    }

    /// <summary>
    /// Formats seconds to a readable string.
    /// </summary>
    /// <param name="seconds">seconds value</param>
    /// <returns>readable time string</returns>
    public static string FormatTime(long seconds)
    {
      long days = 0;
      if (seconds <= 0)
      {
        // Zero or negative input shows as zero time.
        return "00:00:00";
      }

      // The test is strictly greater, so exactly 86400 gives "24:00:00"; 90061 gives 1 day and
      // 3661 seconds left, shown as "1 day(s), 01:01:01".
      if (seconds > 86400)
      {
        days = seconds / 86400;
        seconds -= (days * 86400);
      }

      long hours = seconds / 3600;
      seconds -= (hours * 3600);

      long minutes = seconds / 60;
      seconds -= (minutes * 60);

      StringBuilder builder = new StringBuilder();
      if (days > 0)
      {
        builder.AppendFormat("{0} day(s), {1:d2}:{2:d2}:{3:d2}", days, hours, minutes, seconds);
      }
      else
      {
        builder.AppendFormat("{0:d2}:{1:d2}:{2:d2}", hours, minutes, seconds);
      }
      return builder.ToString();
    }

    /// <summary>
    /// Formats bytes to a readable string.
    /// </summary>
    /// <param name="bytes">bytes value</param>
    /// <returns>readable size string</returns>
    public static string DisplaySizeFromBytes(double bytes)
    {
      if (bytes < 0)
      {
        // Negative sizes are shown as zero.
        bytes = 0;
      }

      // Each limit is inclusive, so exactly 1024 shows "1024 B" and 1536 shows "1.5 KB";
      // Convert.ToString uses the current culture's decimal separator.
      if (bytes <= Kilo)
      {
        return Convert.ToString(Math.Round(bytes, 2)) + " B";
      }

      if (bytes <= Mega)
      {
        return Convert.ToString(Math.Round(bytes / Kilo, 2)) + " KB";
      }

      if (bytes <= Mega * Kilo)
      {
        return Convert.ToString(Math.Round(bytes / Mega, 2)) + " MB";
      }

      if (bytes <= Mega * Mega)
      {
        return Convert.ToString(Math.Round(bytes / (Mega * Kilo), 2)) + " GB";
      }

      return Convert.ToString(Math.Round(bytes / (Mega * Mega), 2)) + " TB";
    }

    /// <summary>
    /// Shows whole megabytes by integer division: -1 gives "-", 5,242,880 gives "5", 500,000 gives
    /// "&lt; 1", and 0 or any other negative value gives its quotient, such as "0".
    /// </summary>
    public static string BytesToStr(long value)
    {
      if (value == -1)
      {
        return "-";
      }

      long megabytes = value / Mega;
      if ((megabytes > 0) || (value <= 0))
      {
        return megabytes.ToString();
      }

      return "< 1";
    }

    /// <summary>
    /// Returns new value or "-" if invalid.
    /// </summary>
    /// <param name="newValue">the new value of files</param>
    /// <returns>changed value</returns>
    public static string ChangeFiles(long newValue)
    {
      string changeFiles = newValue.ToString();
      // Only -1 is treated as invalid; every other value, including other negatives, is printed as
      // a number.
      if (newValue == -1)
      {
        changeFiles = "-";
      }
      return changeFiles;
    }
  }
}
