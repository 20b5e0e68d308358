using System;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Business.Backuper
{
    /// <summary>
    /// A version the process works on is missing on the server.
    /// </summary>
    public class FileMissedOnServerException : Exception
    {
        public FileMissedOnServerException(string serverFileName)
            : this(MissedFileThrowStep.NotSet, serverFileName)
        {
        }

        public FileMissedOnServerException(MissedFileThrowStep throwStep, string serverFileName)
            : base(string.Format("The file '{0}' is missing on the server.", serverFileName))
        {
            ThrowStep = throwStep;
            ServerFileName = serverFileName;
        }

        public MissedFileThrowStep ThrowStep { get; private set; }

        public string ServerFileName { get; private set; }

        /// <summary>The version just uploaded for the file, if any.</summary>
        public FileVersion FileVersion { get; set; }
    }
}
