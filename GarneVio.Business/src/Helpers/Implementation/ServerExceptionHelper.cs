/*
 * Extracts a numeric error code from a server SOAP exception. The code has the form BAWS plus six
 * digits, split into a base part and a sub part; in every other case both outputs are 0.
 */
using System;
using System.Text.RegularExpressions;
using GarneVio.Diagnostics.Interfaces;


namespace GarneVio.Business.Helpers.Implementation
{
    public class ServerExceptionHelper
    {
        public const string DataIsOutOfDateCode = "BAWS008910";
        
        public static void ParseSoapException(Exception e, out int eBase, out int eSub)
        {

            DiagnosticsService.Instance.
                ReportDiagnosticsInfo(DiagnosticLevel.Low, new object[] { e }, "Thread name: "
                + System.Threading.Thread.CurrentThread.Name);

            eBase = 0;
            eSub = 0;
            // The check compares the exact runtime type name, so subclasses of SoapException are
            // not parsed.
            if (e.GetType().ToString() == "System.Web.Services.Protocols.SoapException")
            {
                Regex regex = new Regex(@"BAWS(?<base>[0-9]{3})(?<sub>[0-9]{3})");

                // Find matches.
                MatchCollection matches = regex.Matches(e.ToString());
                // Exactly one code must appear in e.ToString(), which includes the message and
                // stack trace. If there are none or several, both outputs stay 0; "BAWS123456"
                // yields base 123 and sub 456.
                if (1 == matches.Count)
                {
                    if (matches[0].Groups["base"] != null)
                    {
                        eBase = Int32.Parse(matches[0].Groups["base"].ToString());
                    }

                    if (matches[0].Groups["sub"] != null)
                    {
                        eSub = Int32.Parse(matches[0].Groups["sub"].ToString());
                    }
                }
            }
        }
    }
}
