namespace GarneVio.Client.Shared.SystemCore
{
	using System.Diagnostics;
	using System.IO;

	/// <summary>Класс выполнения процесса </summary>
	public class CustomProcess
	{
		private readonly string path;
		private readonly string arguments;
		private readonly bool visible;

		public string Output { get; set; }

		/// <summary>Конструктор класса CustomProcess</summary>
		/// <param name="path">Полный путь до исполняемого файла</param>
		/// <param name="arguments">Список аргументов для запуска процесса</param>
		public CustomProcess(string path, string arguments, bool visible)
		{
			this.path = path;
			this.arguments = arguments;
			this.visible = visible;
		}

		/// <summary>Выполнение процесса</summary>
		/// <returns>Результат выполнения</returns>
		public CustomProcessResultCode Execute()
		{
			Process process = new Process();
			ProcessStartInfo startInfo =
				new ProcessStartInfo(path)
				{
					Arguments = arguments,
					UseShellExecute = false,
					RedirectStandardOutput = true,
				};
			if (!visible)
			{
				startInfo.WindowStyle = ProcessWindowStyle.Hidden;
				startInfo.CreateNoWindow = true;
			}

			// Связывание файла с процессом
			process.StartInfo = startInfo;

			// запуск
			process.Start();

			// Перенаправление вывода исполняемого файла
			StreamReader executableOut = process.StandardOutput;
			Output = executableOut.ReadToEnd();

			// Ждать подождать выполнения процесса.
			process.WaitForExit();

			// Доступ к ExitCode
			int result = process.ExitCode;

			// выход
			process.Close();
			return (CustomProcessResultCode)result;
		}
	}
}
