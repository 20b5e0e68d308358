/*
 * Turns an exception chain into text. RenderExceptionDetails labels the type, message and stack
 * trace and recurses into inner exceptions under an "Inner Exception:" header, while
 * RenderStackTrace writes the same three parts unlabeled, one per line. Both return an empty
 * string for null.
 */
using System;
using System.Text;

namespace GarneVio.Logging
{
    public static class LoggingHelper
    {
		public static string RenderExceptionDetails(Exception exception)
		{
			StringBuilder output = new StringBuilder();
			if (exception != null)
			{
				output.AppendFormat("Error type: {0}", exception.GetType()).AppendLine();
				output.AppendFormat("Error message: {0}", exception.Message).AppendLine();

				output.Append("Stack trace:").AppendLine().Append(exception.StackTrace);

				if (exception.InnerException != null)
				{
					output.AppendLine().Append("Inner Exception:").AppendLine();
					// The recursion follows the whole InnerException chain, so nested details
					// appear with the outermost exception first.
					output.AppendLine(RenderExceptionDetails(exception.InnerException));
				}
			}
			return output.ToString();
		}

		public static string RenderStackTrace(Exception exception)
		{
			StringBuilder output = new StringBuilder();
			if (exception != null)
			{
				output.AppendLine(exception.GetType().ToString());
				output.AppendLine(exception.Message);
				output.AppendLine(exception.StackTrace);

				if (exception.InnerException != null)
				{
					output.AppendLine(RenderStackTrace(exception.InnerException));
				}				
			}
			return output.ToString();
		}
    }
}
