using System;
using System.Net;
using System.IO;
using System.Security;
using System.Security.Permissions;
using GarneVio.Client.Shared.Update;
using GarneVio.Resources;

namespace GarneVio.Client.Shared.Network
{
	/// <summary>
	/// Класс для работы с сетевыми файлами
	/// </summary>
	public static class IO
	{
		/// <summary>
		/// Прочитать файл по сети методом доступа Get
		/// </summary>
		/// <param name="url">url до требуемого файла</param>
		/// <param name="path">куда записывается файл</param>
		/// <param name="loginUserName">логин</param>
		/// <param name="loginUserPassword">пароль</param>
		/// <param name="downloadObserver">Наблюдатель, которому надо отправить события</param>
		public static void DownloadFile(string url, string path, string loginUserName, string loginUserPassword, IDownloadObserver downloadObserver)
		{
			try
			{
				// Вызов отправки события о начале загрузки файла
				if (downloadObserver != null)
				{
					downloadObserver.OnStartDownload();
				}

				// Создаем запрос для получения файла
				// Создание не универсально! но тут подходит!
				HttpWebRequest req;
				req = (HttpWebRequest)WebRequest.Create(url);
				req.Credentials = !string.IsNullOrEmpty(loginUserName) ? new NetworkCredential(loginUserName, loginUserPassword) : CredentialCache.DefaultCredentials;

				// Получаем ответ от сервера
				using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
				// будем получать этот поток байт
				using (Stream stream = response.GetResponseStream())
				{
					// и сохранять их в этот файл
					long length = response.ContentLength;
					byte[] buf = new byte[4096];

					// основной цикл
					using (FileStream file = File.Open(path, FileMode.Create, FileAccess.Write))
					{
						int read = stream.Read(buf, 0, 4096);
						while (read > 0)
						{
							file.Write(buf, 0, read);
							read = stream.Read(buf, 0, 4096);

							// Отправка события о прогрессе закачки данных
							if (downloadObserver != null)
							{
								downloadObserver.OnUpdateProgress(UpdateStatus.Downloading, file.Position, length);
							}
						}
					}
				}
			}
			catch (Exception)
			{
				if (File.Exists(path))
				{
					File.Delete(path);
				}
				throw;
			}
			finally
			{
				// Вызов отправки события о завершении загрузки файла
				if (downloadObserver != null)
				{
					downloadObserver.OnFinishDownload();
				}
			}

		}
	}
}
