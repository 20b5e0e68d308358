/*
 * Maps and unmaps network drives through the Win32 WNet functions. Instance methods act on the one
 * MapDriveInfo held since construction. Static helpers list network drives and free drive letters,
 * and they process the drive list that a scheduled task stores as serialized text under its
 * "MappedDrives" setting. MapDrives decrypts each entry before connecting, while UnMapDrives reads
 * only the drive letter. Win32 failures become DriveMapException or DriveUnMapException, carrying
 * the error code and the system message text.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using GarneVio.Business.Backuper;
using GarneVio.Business.Scheduler.Abstract;

using GarneVio.Business.Scheduler;
using GarneVio.Client.Shared.SystemCore.Win32;

namespace GarneVio.Business.NetworkDriveMap
{
    public class DriveMapper
    {
	    #region Private variables

	    private MapDriveInfo map;
	    #endregion

	    #region Constructors

	    public DriveMapper(MapDriveInfo map)
        {
            this.map = map;
        }

        #endregion Constructors

	    #region Public methods

		/// <summary>
		/// Keeps only drives reported as DriveType.Network, in the order that DriveInfo.GetDrives
		/// returns them.
		/// </summary>
		public static List<DriveInfo> GetAllMappedDrives()
		{
			var networkAllDrives = DriveInfo.GetDrives();
			var networkDrives = new List<DriveInfo>();
			foreach (var drive in networkAllDrives)
			{
				if (drive.DriveType == DriveType.Network)
				{
					networkDrives.Add(drive);
				}
			}
			return networkDrives;
		}

        public static IEnumerable<char> GetFreeDriveLetters()
        {
            var drives = DriveInfo.GetDrives();
            // Removes the first character of each existing drive name from the letters C to Z, so
            // "D:\" occupies D. A and B are never offered, and the result keeps alphabetical
            // order.
            return "CDEFGHIJKLMNOPQRSTUVWXYZ".Except(drives.Select(driveInfo => driveInfo.Name.First()));
        }

        public static void MapDrives(AbstractSchedulePluginTask task)
        {
            if (task != null)
            {
                var mapDrives = task.PluginTask.Get("MappedDrives");
                if (!string.IsNullOrEmpty(mapDrives))
                {
                    var drives = ObjectSerializer.DeserializeObject<List<MapDriveInfo>>(mapDrives);
                    if (drives != null && drives.Count > 0)
                    {
                        for (var i = 0; i < drives.Count; i++)
                        {
                            // A failure on one entry does not stop the loop; the catch records the
                            // failing index i, and because each failure overwrites the same
                            // setting, only the last failed index remains.
                            try
                            {
                                // Credentials must be decrypted before MapDrive reads Login and
                                // Password.
                                drives[i].DecryptDataAfterLoad();
                                var dm = new DriveMapper(drives[i]);
                                dm.MapDrive();
                            }
                            catch (Exception)
                            {
                                // the index of drive which was loaded wrong will remain in FailedMapDriveIndex property
                                task.PluginTask.Set("FailedMapDriveIndex", ObjectSerializer.SerializeObject(i));
                            }
                        }

                    }
                }
            }
        }

	    /// <summary>
		/// Unmaps network drive
		/// </summary>
		/// <param name="drive">mapped network drive</param>
		public static void UnMapDrive(string drive)
		{
			// WNet cancellation takes only the letter and colon, so "X:\" is cut to "X:"; input of
			// two characters or fewer is passed unchanged.
			drive = CorrectDriveName(drive);
            // The connection is cancelled with flags set to zero and the force argument set to 1
            // through Convert.ToInt32(true).
            const int baseSessionHandle = 0;
            // UnMap it
            // Drive letter only: X:
			int result = Win32Native.WNetCancelConnection2W(drive, baseSessionHandle, Convert.ToInt32(true));
			// When the first call returns a nonzero code, the cancel is attempted once more with
			// the same arguments; only the second result decides whether to throw.
			if (result != 0)
	        {
				result = Win32Native.WNetCancelConnection2W(drive, baseSessionHandle, Convert.ToInt32(true));
	        }
	        if (result != 0)
	        {
                var strError = GetSystemErrorMsg(result);

                if (strError != string.Empty)
                {
                    throw new Exceptions.DriveUnMapException(result, strError);
                }
                throw new Exceptions.DriveUnMapException(result);
            }
		}

        public static void UnMapDrives(AbstractSchedulePluginTask task, bool suppressExceptions)
        {
            if (task != null)
            {
                var mapDrives = task.PluginTask.Get("MappedDrives");
                if (!string.IsNullOrEmpty(mapDrives))
                {
                    var drives = ObjectSerializer.DeserializeObject<List<MapDriveInfo>>(mapDrives);
                    if (drives != null && drives.Count > 0)
                    {
                        foreach (var d in drives)
                        {
                            try
                            {
                                var dm = new DriveMapper(d);
                                dm.UnMapDrive();
                            }
                            catch (Exception)
                            {
                                // With suppressExceptions false, the first failure propagates and
                                // any remaining drives in the list are not processed; with true,
                                // every drive is attempted.
                                if (!suppressExceptions)
                                {
                                    throw;
                                }
                            }
                        }

                    }
                }
            }
        }

	    public void MapDrive()
	    {
		    this.MapDrive(map.Drive);
	    }


		/// <summary>
		/// Maps network drive
		/// </summary>
		/// <param name="targetDrive">drive letter</param>
		public void MapDrive(string targetDrive)
		{
			Win32Native.NetResource networkResource = new Win32Native.NetResource
			{
				iScope = 2,
				iType = 1,
				iDisplayType = 3,
				iUsage = 1,
				sRemoteName = map.NetworkSource,
				sLocalName = targetDrive,
			};

			// Empty strings become null before the call, which for WNetAddConnection2 means the
			// default credentials rather than a blank user name or password. This also changes the
			// held MapDriveInfo.
			if (map.Login == string.Empty)
				map.Login = null;
			if(map.Password == string.Empty)
				map.Password = null;

			const int dwFlags = 0;

			// Make the connection.
			int result = Win32Native.WNetAddConnection2W(ref networkResource, map.Password, map.Login, dwFlags);
			// Only positive return codes are treated as failures here.
			if (result > 0)
			{
				string strError = GetSystemErrorMsg(result);
				if (strError != string.Empty)
				{
					throw new Exceptions.DriveMapException(result, strError);
				}
				else
				{
					throw new Exceptions.DriveMapException(result);
				}
			}
		}

		public void UnMapDrive()
		{
			UnMapDrive(map.Drive);
		}

	    #endregion Public methods

	    #region Private methods

		private static string CorrectDriveName(string drive)
		{
			if (drive.Length > 2)
			{
				drive = drive.Substring(0, 2);
			}
			return drive;
		}

        /// <summary>
        /// Gets system error message about win32 error code
        /// </summary>
        /// <param name="win32ErrorCode">win32ErrorCode</param>
        /// <returns>string</returns>
        private static string GetSystemErrorMsg(int win32ErrorCode)
        {
            // Create a string buffer to hold error text
            var errorBuffer = new StringBuilder(4096);            
            // Fallback text, for example "Unrecognized Win32 error code 53", which is kept when
            // FormatMessage returns 0.
            var errorMsg = "Unrecognized Win32 error code " + win32ErrorCode;

            // Asks the system message table for the code's text, with language id 0, writing into
            // the 4096-character buffer.
            if (Win32Native.FormatMessage(Win32Native.FormatMessageFlags.FORMAT_MESSAGE_FROM_SYSTEM,
                IntPtr.Zero, win32ErrorCode, 0, 
                errorBuffer, errorBuffer.Capacity, 
                null) != 0)
            {
                errorMsg = errorBuffer.ToString();
            }
            return errorMsg;
        }

        #endregion Private methods
    }
}
