/*
 * Pairs a Content and a Serialized FileVersion and provides a linear search. The search returns
 * the first version whose dateChanged exactly equals the given time, or null when none does or the
 * list is empty.
 */
using System;
using System.Collections.Generic;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Business.Backuper.Common
{
    public class SqlFileVersion
    {
        public FileVersion Content { get; set; }
        public FileVersion Serialized { get; set; }

        public static FileVersion FindFileVersion(IList<FileVersion> fileVersions, DateTime dateChanged)
        {
            foreach (var fileVersion in fileVersions)
            {
                if (fileVersion.dateChanged == dateChanged)
                {
                    return fileVersion;
                }
            }
            return null;
        }
    }
}
