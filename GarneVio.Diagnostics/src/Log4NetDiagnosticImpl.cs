/*
 * Writes diagnostics through log4net. Report calls build a DiagnosticsInfo from the arguments and
 * the calling method found on the stack. They render it as one line and pass it to Log(level,
 * message), which picks the log4net method for the level. While isDiagnosticActive is false
 * nothing is written and every logging call returns false.
 */
namespace GarneVio.Diagnostics
{
    using GarneVio.Diagnostics.Interfaces;
    using log4net;
    using log4net.Config;
    using System;
    using System.Diagnostics;
    using System.Text;
    using System.Xml.Serialization;

    public class Log4NetDiagnosticImpl : DiagnosticsService
    {
        private bool isDiagnosticActive;
        /// <summary>
        /// Sets the log4net logger name; constructors without a name keep this default, which
        /// matches LoggerInstance.main4NetLogger.
        /// </summary>
        private string LoggerName = "main4NetLogger";

        public Log4NetDiagnosticImpl()
        {
        }

        public Log4NetDiagnosticImpl(bool activateDiagnostics)
        {
            this.isDiagnosticActive = activateDiagnostics;

            if (this.isDiagnosticActive)
            {
                // Loads log4net settings from the application configuration file; only the
                // activating constructors do this.
                XmlConfigurator.Configure();
            }
        }

        public Log4NetDiagnosticImpl(string loggerName, bool activateDiagnostics)
        {
            this.LoggerName = loggerName;
            this.isDiagnosticActive = activateDiagnostics;

            if (this.isDiagnosticActive)
            {
                XmlConfigurator.Configure();
            }
        }

        private ILog Logger
        {
            get
            {
                return LogManager.GetLogger(this.LoggerName);
            }
        }

        /// <summary>
        /// The info must not be null while diagnostics are active, since RenderString reads its
        /// members; when inactive it is never read.
        /// </summary>
        private bool Log(DiagnosticLevel level, DiagnosticsInfo info)
        {
            bool result = false;
            if (this.isDiagnosticActive)
            {
                result = this.Log(level, this.RenderString(info));
            }

            return result;
        }

        public override bool Log(object[] parameter, Exception exception)
        {
            return this.ReportDiagnosticsInfo(DiagnosticLevel.Paranoid, parameter, exception);
        }

        public override bool Log(string message)
        {
            return this.Log(DiagnosticLevel.Paranoid, message);
        }

        public override bool Log(DiagnosticLevel level, string message)
        {
            if (!this.isDiagnosticActive)
            {
                return false;
            }

            // BelowLow, Low, Low_Medium and Events go to Info; Medium and Medium_High go to Debug;
            // High goes to Warn, High_Paranoid to Error and Paranoid to Fatal. A level outside
            // these writes nothing yet still returns true.
            switch (level)
            {
                case DiagnosticLevel.BelowLow:
                    this.Logger.Info(message);
                    break;
                case DiagnosticLevel.Low:
                    this.Logger.Info(message);
                    break;
                case DiagnosticLevel.Low_Medium:
                    this.Logger.Info(message);
                    break;
                case DiagnosticLevel.Medium:
                    this.Logger.Debug(message);
                    break;
                case DiagnosticLevel.Medium_High:
                    this.Logger.Debug(message);
                    break;
                case DiagnosticLevel.High:
                    this.Logger.Warn(message);
                    break;
                case DiagnosticLevel.High_Paranoid:
                    this.Logger.Error(message);
                    break;
                case DiagnosticLevel.Paranoid:
                    this.Logger.Fatal(message);
                    break;
                case DiagnosticLevel.Events:
                    this.Logger.Info(message);
                    break;
                default:
                    break;
            }

            return true;
        }

        private string RenderString(DiagnosticsInfo diagnosticEvent)
        {
             StringBuilder builder = new StringBuilder();
             // For example "High | MyApp.Worker::Run(a, 5, ) - started"; the trailing separator
             // from Parameters shows inside the parentheses.
             builder.AppendFormat("{0} | {1}::{2}({3}) - {4}", diagnosticEvent.Level, diagnosticEvent.ClassName, diagnosticEvent.FunctionName, diagnosticEvent.Parameters, diagnosticEvent.Information);
            // The exception block needs both texts non-null; records built without exception text
            // leave them null, so the block is skipped.
            if (diagnosticEvent.Exception != null && diagnosticEvent.Stacktrace != null)
            {
                builder.AppendFormat(" [exception: {0}],[StackTrace: {1}]", diagnosticEvent.Exception, diagnosticEvent.Stacktrace);
            }

            return builder.ToString();
        }

        #region [ class methods ]
        
        public override bool RegisterDiagnosticsListner(IDiagnosticsListner diagnosticsListner)
        {
            // Returns true without storing the listener.
            return true;
        }

        public override bool UnRegisterDiagnosticsListner(IDiagnosticsListner diagnosticsListner)
        {
            return true;
        }

        private DiagnosticsInfo CreateInfoFromParameters(DiagnosticLevel level, object[] parameters, string extraInformation, string exceptions, string stacktraces)
        {
            DiagnosticsInfo derivedInfo = null;
            //Get Class name and function name
            StackFrame sf = new StackFrame(2, true);
            // Frames 0 and 1 are this method and its caller inside this class, so the search
            // starts at frame 2 and moves deeper while the method belongs to
            // Log4NetDiagnosticImpl. A three-argument ReportDiagnosticsInfo call stops at frame 2;
            // the Exception overload adds a frame, so the search stops at frame 3.
            for (int depth = 3; sf.GetMethod() != null && sf.GetMethod().DeclaringType == typeof(Log4NetDiagnosticImpl); depth++)
            {
                sf = new StackFrame(depth, true);
            }
            Type sfClass = sf.GetMethod().ReflectedType;
            string sfName = sf.GetMethod().Name;

            //check if parameters are valid
            if (level >= DiagnosticLevel.BelowLow && level <= DiagnosticLevel.Events
                && !sfClass.Equals(string.Empty) && !sfName.Equals(string.Empty))
            {
                // Non-empty exception text picks the seven-argument constructor, and a null stack
                // trace, as from an exception never thrown, becomes string.Empty.
                if (!string.IsNullOrEmpty(exceptions))
                {
                    derivedInfo = new DiagnosticsInfo(level, sfClass, sfName, parameters, extraInformation, exceptions, stacktraces ?? string.Empty);
                }
                else
                {
                    derivedInfo = new DiagnosticsInfo(level, sfClass, sfName, parameters, extraInformation);
                }
            }

            // Returns null when the level lies outside BelowLow..Events (0 to 8); every alias
            // falls within that range.
            return derivedInfo;
        }

        public override bool ReportDiagnosticsInfo(DiagnosticsInfo diagnosticsInfo)
        {
            // Always logs through Debug, whatever level the info carries. The rendered line still
            // starts with the info's own level name, such as "High-Paranoid | ..." for an Error
            // record.
            return this.Log(DiagnosticLevel.Medium, diagnosticsInfo);
        }

        public bool ReportDiagnosticsInfo(DiagnosticLevel diagnosticLevel, DiagnosticsInfo diagnosticsInfo)
        {
            return this.Log(diagnosticLevel, diagnosticsInfo);
        }

        public override bool ReportDiagnosticsInfo(DiagnosticLevel diagnosticLevel, object[] parameter, string extraInformation, string exceptions, string stacktraces)
        {
            return this.ReportDiagnosticsInfo(diagnosticLevel, this.CreateInfoFromParameters(diagnosticLevel, parameter, extraInformation, exceptions, stacktraces));
        }

        public override bool ReportDiagnosticsInfo(DiagnosticLevel diagnosticLevel, object[] parameters, string extraInformation)
        {
            return this.ReportDiagnosticsInfo(diagnosticLevel, this.CreateInfoFromParameters(diagnosticLevel, parameters, extraInformation, string.Empty, string.Empty));
        }

        public override bool ReportDiagnosticsInfo(DiagnosticLevel diagnosticlevel, object[] parameter, Exception exception)
        {
            // The exception must not be null. Its Message becomes the information text, ToString()
            // the exception text and StackTrace the stack trace.
            return this.ReportDiagnosticsInfo(diagnosticlevel, parameter, exception.Message, exception.ToString(), exception.StackTrace);
        }

        public override void Exit()
        {
        }
#endregion
    }
}
