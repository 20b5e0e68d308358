/*
 * Downloads one URL to a local file path synchronously and logs progress events through
 * RetryProcessHelper. On any failure it logs the error, deletes the target file and rethrows the
 * original exception unchanged.
 */
using System;
using System.Net;
using GarneVio.Service.Communication;

namespace GarneVio.Service.Business.BaasConversion
{
	public class FileDownloader
	{
		public FileDownloader(string url, string filepath)
		{
			Url = url;
			Filepath = filepath;
		}

		private string Url { get; set; }
		private string Filepath { get; set; }

		public void Download()
		{
			try
			{
				using (WebClient client = new WebClient())
				{
					client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(webClient_DownloadProgressChanged);
					client.DownloadFile(new Uri(Url), Filepath);
				}
			}
			catch (Exception ex)
			{
				RetryProcessHelper.LogMessage("Download failed: " + ex.Message);
				RetryProcessHelper.LogMessage("Deleting file: " + Filepath);
				// File.Delete does nothing when the file is absent, so a failure before the file
				// was created still reaches the rethrow.
				System.IO.File.Delete(Filepath);
				throw;
			}
		}

		void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			RetryProcessHelper.LogMessage(string.Format("Progress: {0}. Recieved: {1}. Total {2}. Userstate {3}", e.ProgressPercentage, e.BytesReceived, e.TotalBytesToReceive, e.UserState));
		}
	}
}
