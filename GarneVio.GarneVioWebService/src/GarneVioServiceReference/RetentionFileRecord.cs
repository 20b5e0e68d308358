/*
 * Adds a parameterless constructor and one that sets the file name and modification date through
 * the generated setters.
 */
using System;

namespace GarneVio.GarneVioWebService.GarneVioServiceReference
{
    public partial class RetentionFileRecord
    {
        public RetentionFileRecord()
        {
        }

        public RetentionFileRecord(string fileName, DateTime modificationDate)
        {
            this.FileName = fileName;
            this.ModificationDate = modificationDate;
        }

    }
}
