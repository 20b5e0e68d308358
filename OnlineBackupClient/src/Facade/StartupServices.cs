/*
 * Small services of the client's start: the splash window, the power-mode watch that reconnects to
 * the service after the computer resumes, and the parent process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using GarneVio.KnownObjects.Framework;
using GarneVio.Resources;
using Microsoft.Win32;

namespace GarneVio.Client.Facade
{
    public class SplashFormProviderService
    {
        private Form splash;

        public void ShowSplash()
        {
            splash = new Form
            {
                FormBorderStyle = FormBorderStyle.None,
                StartPosition = FormStartPosition.CenterScreen,
                ShowInTaskbar = false,
                BackColor = System.Drawing.Color.White,
                Size = new System.Drawing.Size(400, 120)
            };
            splash.Controls.Add(new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.CenterImage, Image = ResellerResources.Instance.GetLogo60Pixels() });
            splash.Show();
            // Refresh paints the window at once instead of waiting for the message loop.
            splash.Refresh();
        }

        public void CloseSplash()
        {
            // Calling this twice, or before ShowSplash, does nothing, because the null check skips
            // the close.
            if (splash != null) splash.Close();
            splash = null;
        }
    }

    public class PowerModeManagment : Singleton<PowerModeManagment>
    {
        private PowerModeManagment()
        {
        }

        public void Activate()
        {
            // Each call adds one more handler and none is ever removed, so two Activate calls
            // would reconnect twice on each resume.
            SystemEvents.PowerModeChanged += (sender, e) =>
            {
                if (e.Mode == PowerModes.Resume) Singleton<ApplicationManager>.Instance.ReconnectToService();
            };
        }
    }

    public static class ProcessHelper
    {
        /// <summary>The process that started this one, or null when it is gone or cannot be told.</summary>
        public static Process GetParentProcess()
        {
            try
            {
                int parentId;
                if (File.Exists("/proc/self/stat"))
                {
                    string stat = File.ReadAllText("/proc/self/stat");
                    // The stat line reads pid (name) state ppid and so on. Skipping past the last
                    // ')' and its space turns "812 (mono) S 1 812" into "S 1 812", whose second
                    // field, 1, is the parent id. Using the last ')' keeps process names that
                    // contain parentheses working.
                    parentId = int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
                }
                else
                {
                    // Without procfs, the Windows Process counter "Creating Process ID", read for
                    // the instance with this process's name, gives the parent id.
                    using (var counter = new PerformanceCounter("Process", "Creating Process ID", Process.GetCurrentProcess().ProcessName))
                    {
                        parentId = (int)counter.NextValue();
                    }
                }

                return Process.GetProcessById(parentId);
            }
            catch (Exception)
            {
                // A parent that has already exited makes GetProcessById throw, and that failure
                // lands here as null.
                return null;
            }
        }
    }
}
