/*
 * Makes sure a runtime package is installed. EnvironmentEx decides between the x64 and x86
 * package, and RegistryHelper says whether that package is already present. If it is missing, the
 * installer is downloaded into the current directory and run silently, and the task waits for it
 * to exit. Progress goes through Report.
 */
using System;
using System.Net;
using GarneVio.Updater.Shared;
using ClientUpdater.Common;

namespace ClientUpdater.Tasks
{
	internal class InstallVcRedistributablePackageTask : ITask
	{
		public const string VcRedistributablePackage64Name = "vcredist_x64.exe";
		public const string VcRedistributablePackage32Name = "vcredist_x86.exe";

		/// <summary>
		/// Each link pairs with the file name constant of the same bitness, and the download is
		/// saved under that name.
		/// </summary>
		public const string VcRedistributablePackage64Link = "https://download.microsoft.com/download/A/8/0/A80747C3-41BD-45DF-B505-E9710D2744E0/vcredist_x64.exe";
		public const string VcRedistributablePackage32Link = "https://download.microsoft.com/download/C/6/D/C6D0FD4E-9E53-4897-9B91-836EBA2AACD3/vcredist_x86.exe";

		public void Execute()
		{
			InstallVcRedistributablePackage();
		}

		public void InstallVcRedistributablePackage()
		{
			if (EnvironmentEx.Is64Bit)
			{
				if (RegistryHelper.IsVc2010Sp1x64Installed()) return;

				Report.WriteLine("Install VcRedistributable required");
				DownloadVcRedistributablePackage(VcRedistributablePackage64Link, VcRedistributablePackage64Name);

				Report.WriteLine("Install...");
				// The relative file name resolves to the same place the download was written,
				// since both use the process's current directory.
				ProcessHelper.StartProcessWaitForExit(VcRedistributablePackage64Name, "/q", Environment.CurrentDirectory, true);
				Report.WriteLine("Install finished");
			}
			else
			{
				if (RegistryHelper.IsVc2010Sp1x86Installed()) return;

				Report.WriteLine("Install VcRedistributable required");
				DownloadVcRedistributablePackage(VcRedistributablePackage32Link, VcRedistributablePackage32Name);

				Report.WriteLine("Install...");
				ProcessHelper.StartProcessWaitForExit(VcRedistributablePackage32Name, "/q", Environment.CurrentDirectory, true);
				Report.WriteLine("Install finished");
			}
		}

		private void DownloadVcRedistributablePackage(string url, string filepath)
		{
			Report.WriteLine("Download has started");
			using (var webClient = new WebClient())
				webClient.DownloadFile(new Uri(url), filepath);
			Report.WriteLine("Download has finished");
		}
	}
}
