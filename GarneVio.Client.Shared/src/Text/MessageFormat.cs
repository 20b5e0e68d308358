/*
 * Helpers for formatting messages and fitting text into limited space. The DoFormat overloads pack
 * their arguments into an array for Format, which uses StringBuilder.AppendFormat. GetTextSize and
 * CutText measure with a GDI+ Graphics made from a window handle; CutText searches for the longest
 * prefix that, with CutTextEnding added, fits a pixel width. GetTrimmedName shortens a name in the
 * middle until it fits a WPF TextBlock, measuring it with FormattedText.
 */
using System;
using System.Drawing;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media;
using System.Text;
using GarneVio.Diagnostics.Interfaces;

namespace GarneVio.Client.Shared.Text
{
  /// <summary>
  /// The message format class
  /// </summary>
  public sealed class MessageFormat
  {
    /// <summary>
    /// The cutting text ending string
    /// </summary>
    public static string CutTextEnding = "...";

    /// <summary>
    /// Does the format.
    /// </summary>
    /// <param name="format">The format.</param>
    /// <param name="args">The arguments.</param>
    /// <returns>The string</returns>
    public static string Format(string format, object[] args)
    {
      StringBuilder sb = new StringBuilder();
      // AppendFormat throws FormatException when a placeholder index is beyond the arguments, such
      // as {1} with one argument.
      sb.AppendFormat(format, args);
      return sb.ToString();
    }

    /// <summary>
    /// Does the format.
    /// </summary>
    /// <param name="format">The format.</param>
    /// <param name="arg">The argument.</param>
    /// <returns>A string.</returns>
    public static string DoFormat(string format, object arg)
    {
      return Format(format, new object[] { arg });
    }

    /// <summary>
    /// Does the format.
    /// </summary>
    /// <param name="format">The format.</param>
    /// <param name="arg1">The arg1.</param>
    /// <param name="arg2">The arg2.</param>
    /// <returns></returns>
    public static string DoFormat(string format, object arg1, object arg2)
    {
      return Format(format, new object[] { arg1, arg2 });
    }

    /// <summary>
    /// Does the format.
    /// </summary>
    /// <param name="format">The format.</param>
    /// <param name="arg1">The arg1.</param>
    /// <param name="arg2">The arg2.</param>
    /// <param name="arg3">The arg3.</param>
    /// <returns></returns>
    public static string DoFormat(string format, object arg1, object arg2, object arg3)
    {
      return Format(format, new object[] { arg1, arg2, arg3 });
    }

    /// <summary>
    /// Does the format.
    /// </summary>
    /// <param name="format">The format.</param>
    /// <param name="arg1">The arg1.</param>
    /// <param name="arg2">The arg2.</param>
    /// <param name="arg3">The arg3.</param>
    /// <param name="arg4">The arg4.</param>
    /// <returns></returns>
    public static string DoFormat(string format, object arg1, object arg2, object arg3, object arg4)
    {
      return Format(format, new object[] { arg1, arg2, arg3, arg4 });
    }

    /// <summary>
    /// Gets the size of the text in the font.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="font">The font.</param>
    /// <param name="hWnd">The h WND.</param>
    /// <returns></returns>
    public static System.Drawing.Size GetTextSize(string text, System.Drawing.Font font, IntPtr hWnd)
    {
      if (string.IsNullOrEmpty(text))
      {
        // Empty or null text returns a zero size without creating a Graphics object.
        return new System.Drawing.Size(0, 0);
      }

      using (System.Drawing.Graphics gp = Graphics.FromHwnd(hWnd))
      {
        // The Graphics object is disposed after use, and ToSize truncates the fractional width and
        // height.
        return gp.MeasureString(text, font).ToSize();
      }
    }

    /// <summary>
    /// Gets the size of the text in the controle.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="control">The control.</param>
    /// <returns></returns>
    public static System.Drawing.Size GetTextSize(string text, System.Windows.Forms.Control control)
    {
      // Reading control.Handle creates the window handle if it doesn't exist yet.
      return GetTextSize(text, control.Font, control.Handle);
    }

    /// <summary>
    /// Cuts the text in with the font if its width longer than maxWidth.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="font">The font.</param>
    /// <param name="maxWidth">Maximum width.</param>
    /// <param name="hWnd">The h WND.</param>
    /// <returns>Cutted text</returns>
    public static string CutText(string text, System.Drawing.Font font, int maxWidth, IntPtr hWnd)
    {
      if (string.IsNullOrEmpty(text) || maxWidth <= 0)
      {
        // Empty or null text, or a width of zero or less, gives an empty string.
        return string.Empty;
      }

      // lowerBound and upperBound bound the prefix length being searched.
      int lowerBound = 0;
      int upperBound = Math.Max(0, text.Length - 1);
      string result = text;
      
      using (System.Drawing.Graphics gp = Graphics.FromHwnd(hWnd))
      {
        // Measures the whole text once to test the fast path and to scale the first guess.
        int fullWidth = gp.MeasureString(text, font).ToSize().Width;

        if (fullWidth <= maxWidth)
        {
          // Text that already fits is returned unchanged, with no ending added.
          return text;
        }

        // The first guess scales the length by the width ratio: for 40 characters (upperBound = 39),
        // fullWidth 200 and maxWidth 100, index = min(3900 / 201, 39) = 19.
        int index = Math.Min((maxWidth * upperBound) / (fullWidth + 1), upperBound);

        // The width of result, which is the whole text until the loop builds a candidate.
        int resultWidth = fullWidth;

        // The loop runs until the bounds are adjacent; with two characters or fewer it never runs,
        // and the result is checked after the loop.
        while (lowerBound < upperBound - 1)
        {
          result = text.Substring(0, index) + CutTextEnding;
          resultWidth = gp.MeasureString(result, font).ToSize().Width;
          if (resultWidth > maxWidth)
          {
            // Too wide: the upper bound drops to this guess and the next guess is halfway down
            // toward lowerBound.
            upperBound = index;
            index = (index + lowerBound) >> 1;
          }
          else
          {
            if (resultWidth >= maxWidth)
            {
              // An exact fit ends the search at once.
              break;
            }

            // Fits: the lower bound rises, and the next guess is the smaller of double the guess
            // (at least one more) or halfway up toward upperBound.
            lowerBound = index;
            index = Math.Min(
                Math.Max(index << 1, index + 1),
                (upperBound + index) >> 1);
          }
        }

        if (resultWidth > maxWidth)
        {
          // The last candidate is too wide: the longest fitting prefix is used, or nothing.
          result = text.Substring(0, lowerBound) + CutTextEnding;
          if (gp.MeasureString(result, font).ToSize().Width > maxWidth)
          {
            result = string.Empty;
          }
        }
      }

      // Returns the last fitting candidate.
      return result;
    }

    /// <summary>
    /// Cuts the text in control with the font if its width longer than maxWidth.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="control">The control.</param>
    /// <param name="maxWidth">Maximum width.</param>
    /// <returns></returns>
    public static string CutText(string text, System.Windows.Forms.Control control, int maxWidth)
    {
      // Uses the control's own font and handle for the measurements.
      return CutText(text, control.Font, maxWidth, control.Handle);
    }
    
    /// <summary>
    /// Measures with the first typeface of the TextBlock's font family at its size and brush, and
    /// cuts the middle out of the name until its width is below query.Width or it cannot get shorter.
    /// </summary>
    public static string GetTrimmedName(TextBlock query, string filename)
    {
      var trimmedFileName = filename;
      var formattedText = new FormattedText(trimmedFileName, System.Globalization.CultureInfo.CurrentCulture, query.FlowDirection, query.FontFamily.GetTypefaces().First(),
                                         query.FontSize, query.Foreground);
      var validSize = double.IsNaN(query.Width) || formattedText.Width < query.Width;
      try
      {
        while (!validSize)
        {
          var previousName = trimmedFileName;
          // Any earlier ellipsis is removed before each cut, so only one remains; an ellipsis that
          // was part of the original name is removed too.
          trimmedFileName = trimmedFileName.Replace(CutTextEnding, string.Empty);
          // For a 20-character name this keeps the first 20/2 - 20/10 = 8 characters, adds the
          // ellipsis, and keeps 8 characters starting at index 12, giving 19 characters.
          trimmedFileName = string.Format("{0}{1}{2}", trimmedFileName.Substring(0, trimmedFileName.Length / 2 - trimmedFileName.Length/10), CutTextEnding, trimmedFileName.Substring(trimmedFileName.Length / 2 + trimmedFileName.Length/10,
                                                                           trimmedFileName.Length - trimmedFileName.Length / 2 - trimmedFileName.Length/10));
          if (trimmedFileName == previousName)
          {
            break;
          }
          formattedText = new FormattedText(trimmedFileName, System.Globalization.CultureInfo.CurrentCulture, query.FlowDirection, query.FontFamily.GetTypefaces().First(),
                                           query.FontSize, query.Foreground);

          validSize = formattedText.Width < query.Width;
        }
      }
      catch (Exception)
      {
        // Any failure returns the untouched name and logs it at Info level.
        trimmedFileName = filename;
        DiagnosticsService.Instance.Log(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Info, string.Format("Error while trimming file {0}", filename));
      }

      return trimmedFileName;
    }
  }
}
