using System;

namespace GarneVio.ScheduleTask4Fromat.Code
{
    [Serializable]
    /// <summary>
    /// Script result coontainer
    /// </summary>
    public class ScriptRunResult
    {
        public ScriptRunResult(string stdOut, string stdErr, int exitCode, bool isCanceled)
        {
            StandardOutput = stdOut;
            StandardError = String.IsNullOrEmpty(stdErr) && (exitCode != 0) ? stdOut : stdErr;
            ExitCode = exitCode;
            IsCanceled = isCanceled;
        }

        public ScriptRunResult() 
        {
            StandardOutput = String.Empty;
            StandardError = String.Empty;
            ExitCode = 0;            
        }

        /// <summary>
        /// Returns script's return code
        /// </summary>
        public int ExitCode
        {
            get;
            set;
        }

        /// <summary>
        /// Indicates whether script execution was canceled
        /// </summary>
        public bool IsCanceled
        {
            get; private set;
        }

        /// <summary>
        /// Boolean field indicating whether process run successfully or not
        /// </summary>
        public bool IsSuccess
        {
            get { bool hasError = !String.IsNullOrEmpty(StandardError); return ExitCode == 0 && !hasError; }
        }

        /// <summary>
        /// Standard error of process
        /// </summary>
        public string StandardError
        {
            get;
            set;
        }

        /// <summary>
        /// Standart output of process
        /// </summary>
        public string StandardOutput
        {
            get;
            set; 
        }
    }
}
