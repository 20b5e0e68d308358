/*
 * Wraps one file as a FileStream, either an existing file opened for reading in Backup mode or a
 * file created for writing in Restore mode. On Windows the file is opened through Win32 CreateFile
 * so backup semantics can be requested, and the raw handle is handed to a FileStream that owns it;
 * on Unix System.IO opens the file directly. When shadow copy reading is enabled and the source is
 * locked by another process, the file is first copied into the temp folder and the copy is opened
 * instead. Dispose closes the stream, or the bare handle when no stream exists.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Diagnostics.Interfaces;

namespace GarneVio.Client.Shared.IO
{
    public sealed class CustomStream : IDisposable
    {
        /// <summary>
        /// Win32 error code returned when the file is locked/open by another process (HRESULT 0x80070020).
        /// </summary>
        private const int UsedByAnotherProcessErrorCode = 32;

        /// <summary>
        /// Leaves FileStream null and no handle open, so Dispose has nothing to release.
        /// </summary>
        public CustomStream()
        {
            Mode = CustomStreamMode.Backup;
            FileHandle = IntPtr.Zero;
        }

        public CustomStream(string path, CustomStreamMode mode, bool useBackupAndRestorePriveleges, bool vssEnabled, string tempPath)
        {
            Mode = mode;
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // No Win32 file API here (Mono on Linux): open the file through System.IO.
                FileStream = mode == CustomStreamMode.Restore
                    ? new FileStream(path, FileMode.Create, FileAccess.Write)
                    : new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                return;
            }

            switch (Mode)
            {
                case CustomStreamMode.Restore:
                    FileHandle = Create(path);
                    // The true argument gives the FileStream ownership of the handle, so closing
                    // the stream also closes the handle.
                    FileStream = new FileStream(FileHandle, FileAccess.Write, true);
                    break;

                case CustomStreamMode.Backup:
                    // With shadow copy enabled, backup privileges are never requested, whatever
                    // the caller passed.
                    FileHandle = Open(path, vssEnabled ? false : useBackupAndRestorePriveleges, vssEnabled, tempPath);
                    FileStream = new FileStream(FileHandle, FileAccess.Read, true);
                    break;
            }
        }

        public FileStream FileStream { get; private set; }

        private IntPtr FileHandle { get; set; }

        private CustomStreamMode Mode { get; set; }

        #region IDisposable Implementation
        /// <summary>
        /// Closing the FileStream already releases the handle it owns, so the handle is cleared
        /// there to keep the second block from closing it again; that block only acts when a handle
        /// exists without a stream.
        /// </summary>
        public void Dispose()
        {
            if (FileStream != null)
            {
                FileStream.Close();
                FileStream = null;
                FileHandle = IntPtr.Zero;
            }

            if (FileHandle != IntPtr.Zero)
            {
                Win32Native.CloseHandle(FileHandle);
                FileHandle = IntPtr.Zero;
            }
        }
        #endregion

        /// <summary>
        /// Creates or truncates the file for exclusive write access with backup semantics, and
        /// throws a Win32Exception carrying the last Win32 error when CreateFile returns a zero or
        /// invalid handle.
        /// </summary>
        private static IntPtr Create(string fileName)
        {
            IntPtr handle = Win32Native.CreateFile(
                    fileName,
                    Win32Native.GENERIC_WRITE,
                    Win32Native.FILE_SHARE_NONE,
                    0,
                    Win32Native.CREATE_ALWAYS,
                    Win32Native.FILE_FLAG_BACKUP_SEMANTICS,
                    0);

            if (handle != IntPtr.Zero && handle.ToInt32() != Win32Native.INVALID_HANDLE_VALUE)
            {
                return handle;
            }
            Win32Exception e = new Win32Exception(Marshal.GetLastWin32Error());

            throw e;
        }

        /// <summary>
        /// Opens an existing file for reading while letting others read and write it, adding backup
        /// semantics only when privileges are requested.
        /// </summary>
        private static IntPtr Open(string fileName, bool useBackupAndRestorePriveleges, bool useVSS, string tempPath)
        {
            IntPtr handle = useBackupAndRestorePriveleges
                ? Win32Native.CreateFile(fileName, Win32Native.GENERIC_READ, Win32Native.FILE_SHARE_READ | Win32Native.FILE_SHARE_WRITE, 0, Win32Native.OPEN_EXISTING, Win32Native.FILE_FLAG_BACKUP_SEMANTICS, 0)
                : Win32Native.CreateFile(fileName, Win32Native.GENERIC_READ, Win32Native.FILE_SHARE_READ | Win32Native.FILE_SHARE_WRITE, 0, Win32Native.OPEN_EXISTING, 0, 0);

            if (handle != IntPtr.Zero && handle.ToInt32() != Win32Native.INVALID_HANDLE_VALUE)
            {
                return handle;
            }
            int lastError = Marshal.GetLastWin32Error();
            IntPtr newHandle = IntPtr.Zero;
            
            // Only a sharing violation with shadow copy enabled takes the copy route; every other
            // failure is reported and rethrown as a Win32Exception.
            if (useVSS && lastError == UsedByAnotherProcessErrorCode)
            {
                try
                {
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { fileName, useBackupAndRestorePriveleges }, "File locked inside snapshot: Invalid handle: " + handle + " File exists: " + System.IO.File.Exists(fileName));

                    // A new GUID prefix keeps copies of files with the same name apart in the temp
                    // folder.
                    String filePath = System.IO.Path.Combine(tempPath, String.Format("{0}_{1}", Guid.NewGuid(), System.IO.Path.GetFileName(fileName)));
                    System.IO.File.Copy(Alphaleonis.Win32.Filesystem.Path.GetRegularPath(fileName), filePath);

                    // The copy is opened with useVSS false, so a second failure throws instead of
                    // copying again; any exception here, including that one, is wrapped with the
                    // source file name.
                    newHandle = Open(filePath, useBackupAndRestorePriveleges, false, tempPath);
                }
                catch (Exception e)
                {
                    throw new Exception(String.Format("Failed to copy file {0} from snapshot to temp folder after locked file handle", fileName), e);
                }
            }
            else
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { fileName, useBackupAndRestorePriveleges }, "File not available: Invalid handle: " + handle + " File exists: " + System.IO.File.Exists(fileName));

                Win32Exception e = new Win32Exception(lastError);
                throw e;
            }

            return newHandle;
        }
    }
}
