/*
 * Builds retention records in one of two shapes, by file ids or by file records, with the unused
 * array set empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace GarneVio.GarneVioWebService.GarneVioServiceReference
{
    partial class RetentionRecord
    {
        /// <summary>
        /// The default leaves both arrays null, unlike the other two constructors.
        /// </summary>
        public RetentionRecord()
        {
            RelativePath = string.Empty;
            FileIds = null;
            Files = null;
        }

        public RetentionRecord(string relativePath, List<Int64> ids)
        {
            RelativePath = relativePath;
            // A null list throws here, and the array is a copy taken at construction time.
            FileIds = ids.ToArray();
            Files = new RetentionFileRecord[0];
        }

        public RetentionRecord(string relativePath, List<RetentionFileRecord> files)
        {
            RelativePath = relativePath;
            FileIds = new Int64[0];
            Files = files.ToArray();
        }
    }
}
