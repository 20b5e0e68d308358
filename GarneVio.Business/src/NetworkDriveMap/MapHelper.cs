/*
 * Wraps DriveMapper for callers that want an error string instead of an exception. MapDrive,
 * UnMapDrive and TryMapDrive return an empty string on success, "code - description" for a
 * DriveMapException, and the message for any other exception. The task-based methods pass straight
 * through and let exceptions propagate.
 */
using GarneVio.Business.Exceptions;
using GarneVio.Business.Scheduler;
using System;
using GarneVio.Business.Scheduler.Abstract;

namespace GarneVio.Business.NetworkDriveMap
{
   public class MapHelper
    {
       public static string MapDrive(MapDriveInfo mapInfo)
       {
           string result = string.Empty;
           try
           {
               DriveMapper mapper = new DriveMapper(mapInfo);
               mapper.MapDrive();
           }
           catch (DriveMapException dex)
           {
               result = string.Format("{0} - {1}", dex.ErrorCode, dex.Description);
           }
           catch (Exception ex)
           {
               result = ex.Message;
           }

           return result;
       }

       public static string UnMapDrive(string drive)
       {
           string result = string.Empty;
           try
           {
               DriveMapper.UnMapDrive(drive);              
           }
           catch (DriveMapException dex)
           {
               result = string.Format("{0} - {1}", dex.ErrorCode, dex.Description);
           }
           catch (Exception ex)
           {
               result = ex.Message;
           }

           return result;
       }

       /// <summary>
       /// Tests whether a mapping works by mapping and at once unmapping with the same mapper. If
       /// mapping throws, no unmap is attempted.
       /// </summary>
       public static string TryMapDrive(MapDriveInfo mapInfo)
       {
           string result = string.Empty;
           try
           {
               DriveMapper mapper = new DriveMapper(mapInfo);
               mapper.MapDrive();
               mapper.UnMapDrive();
           }
           catch (DriveMapException dex)
           {
               result = string.Format("{0} - {1}", dex.ErrorCode, dex.Description);
           }
           catch (Exception ex)
           {
               result = ex.Message;
           }

           return result;
       }

        public static void MapDrives(AbstractSchedulePluginTask task)
        {
            DriveMapper.MapDrives(task);
        }

       public static void UnmapDrives(AbstractSchedulePluginTask task)
       {
           DriveMapper.UnMapDrives(task, true);
       }

       /// <summary>
       /// Each mapped drive is released through UnMapDrive, which swallows errors, so one failing
       /// drive does not stop the rest; the returned strings are discarded.
       /// </summary>
       public static void UnmapAllDrives()
       {
           var mappedDrives = DriveMapper.GetAllMappedDrives();

           foreach (var drive in mappedDrives)
           {
               UnMapDrive(drive.Name);
           }
       }
    }
}
