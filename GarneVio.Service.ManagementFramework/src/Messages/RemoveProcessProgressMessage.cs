namespace GarneVio.Service.ManagementFramework.Notifications.Messages
{
    public class RemoveProcessProgressMessage : ProcessBaseMessage
    {
        /// <summary>
        /// Gets or sets the percent.
        /// </summary>
        /// <value>The percent.</value>
        public int Percent { get; set; }

        /// <summary>
        /// Gets or sets the processed files.
        /// </summary>
        /// <value>The processed files.</value>
        public long ProcessedFiles { get; set; }

        /// <summary>
        /// Gets or sets the processing file.
        /// </summary>
        /// <value>The processing file.</value>
        public string ProcessingFile { get; set; }

        /// <summary>
        /// Gets or sets the processing folder.
        /// </summary>
        /// <value>The processing folder.</value>
        public string ProcessingFolder { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveProcessProgressMessage"/> class.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <param name="percent">The percent.</param>
        /// <param name="processedFiles">The processed files.</param>
        /// <param name="processingFile">The processing file.</param>
        /// <param name="processingFolder">The processing folder.</param>
        public RemoveProcessProgressMessage(long processId, int percent, long processedFiles, string processingFile, string processingFolder)
            : base(EventCode.RemoveProgress, processId)
        {
            Percent = percent;
            ProcessedFiles = processedFiles;
            ProcessingFile = processingFile;
            ProcessingFolder = processingFolder;
        }
    }
}
