using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using GarneVio.Client.Shared.SystemCore.Win32;

namespace GarneVio.Client.Shared.Generic
{
    /// <summary>
    /// Summary description for Tracing.
    /// </summary>
    public sealed class Tracing
    {
        #region private variables
        private const int MaxLogsizeInBytes = 4194304;
        /// <summary>
        /// This is the path to the trace subfolder.
        /// </summary>
        private const string SubFolderName = "Tracing\\";
        /// <summary>
        /// This value is the name of the main trace file(all traces except agent are stored here).
        /// </summary>		
        private const string MainTraceFile = "Tracing";
        /// <summary>
        /// This is the prefix of the trace file in which we record agents.
        /// </summary>
        private const string TraceFilePrefix = "Trace_";
        /// <summary>
        /// This is the extension of the trace file(~.txt).
        /// </summary>		
        private const string TraceFileExtension = ".txt";
        /// <summary>
        /// This is the char with which we divide differend strings in trace file.
        /// </summary>
        private const char DividerChar = '*';
        /// <summary>
        /// Number of DividerChars that we use as divider.
        /// </summary>
        private const int DividerCharCount = 100;

        /// <summary>
        /// This is the divider line that we use.
        /// </summary>
        private string dividerLine;
        /// <summary>
        /// This is the trace mode currently requested.
        /// </summary>
        private TraceModes traceMode;
        /// <summary>
        /// This is the HashTable that we use to identify different agents by their hashcode.
        /// </summary>
        private Hashtable traceFiles = new Hashtable();
        #endregion

        #region Constructors and singleton
        /// <summary>
        /// Constructor.
        /// </summary>
        private Tracing() { }

        private static readonly Tracing instance = new Tracing();
        /// <summary>
        /// Static instance property.
        /// </summary>
        public static Tracing Instance
        {
            get { return instance; }
        }
        #endregion

        #region Public static
        /// <summary>
        /// This value indicates if we should use tracing
        /// </summary>
        public static bool useTracing = false;
        #endregion

        #region Tracing implementation

        /// <summary>
        /// This method starts tracing. TraceMode argument determines whether we use one trace file, or trace file per object.
        /// It also creates a Tracing directory.
        /// </summary>
        /// <param name="traceMode"></param>
        public void Start(TraceModes traceMode)
        {
            if (!useTracing)
            {
                return;
            }

            try
            {
                this.traceMode = traceMode;
                if (this.traceMode == TraceModes.None)
                {
                    return;
                }
                this.dividerLine = string.Empty.PadLeft(DividerCharCount, DividerChar);


                if (!Directory.Exists(Win32Helper.MapPath(Win32Helper.GetClientApplicationData(), SubFolderName)))
                    Directory.CreateDirectory(Win32Helper.MapPath(Win32Helper.GetClientApplicationData(), SubFolderName));

                string path = Win32Helper.MapPath(Win32Helper.GetClientApplicationData(), SubFolderName + MainTraceFile + TraceFileExtension);
                WriteLine(path, "START " + DateTime.Now + " START");
                WriteLine(path, string.Empty);
                WriteLine(path, string.Empty);
                this.traceFiles.Add(GetHashCode(), path);
            }
            catch { }
        }

        private void WriteLine(string fileName, string message)
        {
            try
            {
                if (!File.Exists(fileName))
                {
                    File.Create(fileName).Close();
                }

                FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                long currentLength = file.Length;
                file.Close();

                if ((currentLength + message.Length) > MaxLogsizeInBytes)
                {
                    long bytesToBeDeleted = (currentLength + message.Length) - MaxLogsizeInBytes;
                    DeleteFirstBytesFromFile(fileName, bytesToBeDeleted);
                }

                TextWriterTraceListener listener = new TextWriterTraceListener(fileName);
                listener.WriteLine(message);
                listener.Flush();
                listener.Close();
            }
            catch { }
        }

        private void DeleteFirstBytesFromFile(string fileName, long bytesExcedant)
        {
            string tempFile = Win32Helper.MapPath(Win32Helper.GetClientApplicationData(), SubFolderName + Guid.NewGuid().ToString() + TraceFileExtension);
            TextWriter tw = null;

            try
            {
                long bytesToDelete = bytesExcedant;
                tw = new StreamWriter(tempFile);

                using (TextReader tr = File.OpenText(fileName))
                {
                    string line;
                    while ((line = tr.ReadLine()) != null)
                    {
                        if (bytesToDelete <= 0)
                        {
                            tw.WriteLine(line);
                        }
                        else
                        {
                            bytesToDelete -= line.Length;
                        }
                    }

                    tr.Close();
                }

                tw.Close();
                File.Copy(tempFile, fileName, true);
            }
            finally
            {
                tw.Close();
                File.Delete(tempFile);
            }
        }

        /// <summary>
        /// This method stops and clears all traces.
        /// </summary>
        public void Stop()
        {
            try
            {
                foreach (int key in this.traceFiles.Keys)
                {
                    StopTrace(key);
                }
                this.traceFiles.Clear();
            }
            catch { }
        }

        /// <summary>
        /// This method starts traces on given object.
        /// </summary>
        /// <param name="caller">Object to be traced.</param>
        public void StartTrace(object caller)
        {
            if (!Tracing.useTracing)
            {
                return;
            }

            try
            {
                if ((this.traceMode == TraceModes.None) || (this.traceMode == TraceModes.OneFile))
                    return;

                string className = caller.ToString().Substring(caller.ToString().LastIndexOf(".") + 1);
                foreach (char invalidChar in Path.GetInvalidFileNameChars())
                    className = className.Replace(invalidChar, '_');
                int callerHashCode = caller.GetHashCode();
                string fileName = Win32Helper.MapPath(Win32Helper.GetClientApplicationData(), SubFolderName + TraceFilePrefix + className + "_" + callerHashCode.ToString() + TraceFileExtension);
                this.traceFiles.Add(callerHashCode, fileName);

                WriteLine(fileName, "START " + DateTime.Now + " START");
                WriteLine(fileName, string.Empty);
                WriteLine(fileName, string.Empty);
            }
            catch { }
        }

        private void StopTrace(int hashCode)
        {
            try
            {
                if (!this.traceFiles.ContainsKey(hashCode))
                    return;

                string fileName = (string)this.traceFiles[hashCode];

                WriteLine(fileName, string.Empty);
                WriteLine(fileName, "STOP " + DateTime.Now + " STOP");
                WriteLine(fileName, this.dividerLine);
            }
            catch { }
        }

        /// <summary>
        /// This method appends StackTrace to the Tracing object's tracefile.
        /// </summary>
        public void TraceStack()
        {
            if (this.traceMode == TraceModes.None)
                return;
            TraceStack(this, string.Empty, true);
        }

        /// <summary>
        /// This method appends stack trace to the Tracing object's tracefile, with additional messaeg.
        /// </summary>
        /// <param name="message">Message that will be added.</param>
        public void TraceStack(string message)
        {
            if (this.traceMode == TraceModes.None)
                return;
            TraceStack(this, message, true);
        }

        /// <summary>
        /// This method traces stack on given object.
        /// </summary>
        /// <param name="caller">Object to be traced.</param>
        public void TraceStack(object caller)
        {
            if (this.traceMode == TraceModes.None)
                return;
            TraceStack(caller, string.Empty, true);
        }

        /// <summary>
        /// This method traces stack on given object adding additional message.
        /// </summary>
        /// <param name="caller">Object to be traced.</param>
        /// <param name="message">Message that will be added.</param>
        public void TraceStack(object caller, string message)
        {
            TraceStack(caller, message, true);
        }

        private void TraceStack(object caller, string message, bool internalcall)
        {
            if (!Tracing.useTracing)
            {
                return;
            }

            try
            {
                if (this.traceMode == TraceModes.None)
                    return;

                string fileName = string.Empty;

                if (this.traceMode == TraceModes.OneFile)
                {
                    fileName = Win32Helper.MapPath(Win32Helper.GetClientApplicationData(), SubFolderName + MainTraceFile + TraceFileExtension);
                }

                if (this.traceMode == TraceModes.FilePerObject)
                {
                    if (!this.traceFiles.ContainsKey(caller.GetHashCode()))
                        return;
                    fileName = (string)this.traceFiles[caller.GetHashCode()];
                }

                StackTrace traceStack = new StackTrace(2, true);

                if (message == string.Empty)
                    message = "None";

                WriteLine(fileName, DateTime.Now + ", TraceMessage: " + message);
                WriteLine(fileName, "Stack Frame: ");
                WriteLine(fileName, traceStack.GetFrame(0).ToString());
                WriteLine(fileName, "Stack Trace: ");
                WriteLine(fileName, traceStack.ToString());
            }
            catch { }
        }

        /// <summary>
        /// This method traces message using this object. 
        /// </summary>
        /// <param name="message">Message that will be traced.</param>
        public void TraceMessage(string message)
        {
            if (this.traceMode == TraceModes.None)
                return;
            TraceMessage(this, message);
        }

        /// <summary>
        /// This method traces message using given object
        /// </summary>
        /// <param name="caller"></param>
        /// <param name="message"></param>
        public void TraceMessage(object caller, string message)
        {
            if (!Tracing.useTracing)
            {
                return;
            }

            try
            {
                if (this.traceMode == TraceModes.None)
                    return;

                string fileName = string.Empty;

                if (this.traceMode == TraceModes.OneFile)
                {
                    fileName = Win32Helper.MapPath(Win32Helper.GetClientApplicationData(), SubFolderName + MainTraceFile + TraceFileExtension);
                }

                if (this.traceMode == TraceModes.FilePerObject)
                {
                    if (!this.traceFiles.ContainsKey(caller.GetHashCode()))
                        return;
                    fileName = (string)this.traceFiles[caller.GetHashCode()];
                }

                if (message == string.Empty)
                    message = "None";
                WriteLine(fileName, DateTime.Now + ", TraceMessage: " + message);
                WriteLine(fileName, string.Empty);
            }
            catch { }
        }
        #endregion
    }
}
