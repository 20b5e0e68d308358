/*
 * Holds one diagnostics record and renders it as text. The constructors stamp the local creation
 * time and store the level, calling type, function name, parameter array and extra text, plus
 * exception and stack trace texts when given. The getters derive display strings from those values
 * on each read. Level turns the enum into a name, Parameters flattens the argument array, and
 * DiagnostigMessage joins all parts into one line.
 */
using System;
using System.Xml.Serialization;

namespace GarneVio.Diagnostics.Interfaces
{
    public class DiagnosticsInfo
    {
        private Type className;

        private DiagnosticLevel diagnosticLevel;

        private object[] parameters;

        /// <summary>
        /// Log4NetDiagnosticImpl uses this constructor only when the exception text is non-empty.
        /// </summary>
        public DiagnosticsInfo(DiagnosticLevel diagnosticlevel, Type classname, string functionname, object[] parameter, string extraInformation, string exceptions, string stacktraces)
        {
            this.CreationDateTime = DateTime.Now;
            this.diagnosticLevel = diagnosticlevel;
            this.className = classname;
            this.FunctionName = functionname;
            this.Information = extraInformation;
            this.parameters = parameter;
            this.Exception = exceptions;
            this.Stacktrace = stacktraces;
        }


        /// <summary>
        /// Leaves Exception and Stacktrace null. Because null differs from string.Empty,
        /// DiagnostigMessage still appends empty Exception: '' and StackTrace: '' segments for
        /// these records, while RenderString in Log4NetDiagnosticImpl skips them.
        /// </summary>
        public DiagnosticsInfo(DiagnosticLevel diagnosticlevel, Type classname, string functionname, object[] parameter, string extraInformation)
        {
            this.CreationDateTime = DateTime.Now;
            this.diagnosticLevel = diagnosticlevel;
            this.className = classname;
            this.FunctionName = functionname;
            this.Information = extraInformation;
            this.parameters = parameter;
        }

        #region Helpers

        public string Level
        {
            get
            {
                // Aliases share a value with a base member, so Warning reads as "High" and Error
                // as "High-Paranoid". An integer cast outside the nine base values falls through
                // to "Unknown".
                switch (this.diagnosticLevel)
                {
                    case DiagnosticLevel.BelowLow:
                        return "Below-Low";

                    case DiagnosticLevel.Low:
                        return "Low";

                    case DiagnosticLevel.Low_Medium:
                        return "Low-Medium";

                    case DiagnosticLevel.Medium:
                        return "Medium";

                    case DiagnosticLevel.Medium_High:
                        return "Medium-High";

                    case DiagnosticLevel.High:
                        return "High";

                    case DiagnosticLevel.High_Paranoid:
                        return "High-Paranoid";

                    case DiagnosticLevel.Paranoid:
                        return "Paranoid";

                    case DiagnosticLevel.Events:
                        return "Events";
                }

                return "Unknown";
            }
        }

        public int InfoLevel
        {
            get
            {
                // Gives the ordinal in declaration order, from 0 for BelowLow up to 8 for Events;
                // Debug, an alias of Medium, gives 3.
                return (int)this.diagnosticLevel;
            }
        }

        public string ClassName
        {
            get
            {
                // Type.ToString gives the namespace-qualified name; a null type throws here.
                return this.className.ToString();
            }
        }

        public string FunctionName
        {
            get;
            private set;
        }

        public string Parameters
        {
            // Tells the debugger to step over this getter.
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                string par = string.Empty;
                if (this.parameters != null)
                {
                    foreach (object o in this.parameters)
                    {
                        if (o != null)
                        {
                            // These are exact type checks. String, int and bool use their
                            // ToString, while any other type, including long or double, goes
                            // through XmlSerializer and yields a whole XML document as text.
                            if (o.GetType() == typeof(string))
                            {
                                par += o + ", ";
                            }
                            else if (o.GetType() == typeof(int))
                            {
                                par += o + ", ";
                            }
                            else if (o.GetType() == typeof(bool))
                            {
                                par += o + ", ";
                            }
                            else
                            {
                                try
                                {
                                    XmlSerializer serializer = new XmlSerializer(o.GetType());
                                    System.IO.StringWriter writer = new System.IO.StringWriter();
                                    serializer.Serialize(writer, o);
                                    par += writer + ", ";
                                }
                                catch (Exception)
                                {
                                    // Types the serializer cannot handle, such as those without a
                                    // public parameterless constructor, are shown by type name
                                    // only.
                                    par += o.GetType() + ", ";
                                }
                            }
                        }
                        else
                        {
                            par += "NULL, ";
                        }
                    }
                }

                // Each item keeps a trailing separator: {"a", 5, null} gives "a, 5, NULL, ". A
                // null or empty array gives an empty string.
                return par;
            }
        }

        public string Information
        {
            get;
            private set;
        }

        public string Exception
        {
            get;
            private set;
        }

        public string Stacktrace
        {
            get;
            private set;
        }

        public DateTime CreationDateTime
        {
            get;
            private set;
        }

        public string DiagnostigMessage
        {
            get
            {
                string substitutionString = string.Empty;

                substitutionString += "Level: '" + this.Level + "' ";
                // Creation time is stored as local time and converted to UTC only for this text.
                substitutionString += "Time: '" + this.CreationDateTime.ToUniversalTime() + "' ";
                substitutionString += "ClassName: '" + this.ClassName + "' ";
                substitutionString += "FunctionName: '" + this.FunctionName + "' ";

                // Parameters are shown only for a non-empty array, unlike the other segments,
                // which are tested against string.Empty.
                if (this.parameters != null && this.parameters.Length > 0)
                {
                    substitutionString += "Parameters: '" + this.Parameters + "' ";
                }

                if (this.Information != string.Empty)
                {
                    substitutionString += "Information: '" + this.Information + "' ";
                }

                if (this.Exception != string.Empty)
                {
                    substitutionString += "Exception: '" + this.Exception + "' ";
                }

                if (this.Stacktrace != string.Empty)
                {
                    substitutionString += "StackTrace: '" + this.Stacktrace + "' ";
                }

                return substitutionString;
            }
        }
        #endregion
    }
}
