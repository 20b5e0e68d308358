namespace GarneVio.Client.Shared.SystemCore
{
	using System;
	using System.IO;

	/// <summary>Описания элементов пути файла комф. системы</summary>
	public class PathConstants
	{
		/// <summary>Разделитель на папки в Windows</summary>
		public static readonly string WinPathSeparator;

		/// <summary>Разделитель тома в Windows</summary>
		public static readonly string WinVolumeSeparator;

		/// <summary>Разделитель корня в Windows</summary>
		public static readonly string WinRootSeparator;

		/// <summary>Разделитель на папки в веб-пути</summary>
		public static readonly string WebPathSeparator;

		/// <summary>Разделитель порта в веб-пути</summary>
		public static readonly string WebPortSeparator;

		/// <summary>Разделитель идентификатора протокола в веб-пути</summary>
		public static readonly string WebSchemeSeparator;

		public PathConstants()
		{
		}

		static PathConstants()
		{
			WinPathSeparator = Path.DirectorySeparatorChar.ToString();
			WinVolumeSeparator = Path.VolumeSeparatorChar.ToString();
			WinRootSeparator = WinVolumeSeparator + WinPathSeparator;
			WebPathSeparator = "/";
			WebPortSeparator = ":";
			WebSchemeSeparator = Uri.SchemeDelimiter;
		}
	}
}
