using System;
using System.Text.RegularExpressions;
using System.Text;
using GarneVio.Interfaces;
using GarneVio.Business.Scheduler;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Business.Common;

namespace GarneVio.Business.Backuper.Versioning
{
	/// <summary>
	/// Class for helping to work with file versions.
	/// </summary>
	public class FileVersioningHelper
	{
		// regular expression for special file names: name.version.type
		static readonly Regex SpecialFileNameRegex = new Regex(@"(?<name>.+)\.(?<version>\d+)(?<type>(\.\w+){1,2})", RegexOptions.Compiled);

		private class SpecialFileNameData
		{
			public string NamePart;
			public string VersionPart;
			public string TypePart;
		}

		static bool IsSpecialFile(string fileName, out SpecialFileNameData data)
		{
			data = new SpecialFileNameData();

			Match m = SpecialFileNameRegex.Match(fileName);
			if (!m.Success)
			{
				return false;
			}
			data.NamePart = m.Result("${name}");
			data.VersionPart = m.Result("${version}");
			data.TypePart = m.Result("${type}");
			return true;
		}

		/// <summary>
		/// Retrieves a file store type by the file name.
		/// </summary>
		/// <param name="fileName">File Name.</param>
		/// <returns>File Store Type.</returns>
		public static BackupFileStoreType GetFileStoreType(string fileName)
		{
			// set Normal file type as a default
			BackupFileStoreType ft = BackupFileStoreType.Normal;
			SpecialFileNameData d;
			if (IsSpecialFile(fileName, out d))
			{
				if (d.TypePart.StartsWith(BackupFileTypeConstants.PATCH_FILE_EXT))
				{
					ft |= BackupFileStoreType.Patch;
				}
				else if (d.TypePart.StartsWith(BackupFileTypeConstants.SOURCE_FILE_EXT))
				{
					ft |= BackupFileStoreType.Source;
				}
				else if (d.TypePart.StartsWith(BackupFileTypeConstants.CHECKSUM_FILE_EXT))
				{
					ft |= BackupFileStoreType.CheckSum;
				}
				else if (d.TypePart.StartsWith(BackupFileTypeConstants.PLUGIN_FULL_FILE_EXT))
				{
					ft |= BackupFileStoreType.Full;
				}
				else if (d.TypePart.StartsWith(BackupFileTypeConstants.PLUGIN_DIFF_FILE_EXT))
				{
					ft |= BackupFileStoreType.Diff;
				}
			}
				return ft;
		}

		public static BackupFileStoreType GetFileStoreType(FileVersionType fileType)
		{
			BackupFileStoreType ft = BackupFileStoreType.Normal;
			switch (fileType)
			{
				case FileVersionType.CheckSum:
					ft |= BackupFileStoreType.CheckSum;
					break;
				case FileVersionType.Diff:
					ft |= BackupFileStoreType.Diff;
					break;
				case FileVersionType.Full:
					ft |= BackupFileStoreType.Full;
					break;
				case FileVersionType.Patch:
					ft |= BackupFileStoreType.Patch;
					break;
				case FileVersionType.Source:
					ft |= BackupFileStoreType.Source;
					break;
			}
			return ft;
		}

		/// <summary>
		/// Retreives a special name according to a file type.
		/// </summary>
		/// <param name="fileType">File Type.</param>
		/// <returns>Special Name.</returns>
		public static string GetSpecialFileStoreTypeName(BackupFileStoreType fileType)
		{
			switch (fileType & BackupFileStoreType.Special)
			{
				case BackupFileStoreType.Patch:
					return "patch";
				case BackupFileStoreType.Source:
					return "src";
				case BackupFileStoreType.CheckSum:
					return "cs";
				default:
					return null;
			}
		}

		/// <summary>
		/// Retreives file's extention according to its file type.
		/// </summary>
		/// <param name="fileType">File Type.</param>
		/// <returns>File Extention.</returns>
		public static string GetFileStoreExtention(BackupFileStoreType fileType)
		{
			StringBuilder sb = new StringBuilder();
			switch (fileType & BackupFileStoreType.Special)
			{
				case BackupFileStoreType.Patch:
					sb.Append(BackupFileTypeConstants.PATCH_FILE_EXT);
					break;
				case BackupFileStoreType.Source:
					sb.Append(BackupFileTypeConstants.SOURCE_FILE_EXT);
					break;
				case BackupFileStoreType.CheckSum:
					sb.Append(BackupFileTypeConstants.CHECKSUM_FILE_EXT);
					break;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Retreives the backup algorithm version of a file by its name.
		/// </summary>
		/// <param name="fileName">File Name.</param>
		/// <returns>Backup algorithm version.</returns>
		public static BackupAlgorithmVersion GetFileStoreVersion(string fileName)
		{
			return GetFileStoreVersion(GetFileStoreType(fileName));
		}

		public static BackupAlgorithmVersion GetFileStoreVersion(BackupFileStoreType fileType)
		{
			return ((fileType & BackupFileStoreType.Special) > 0 ? BackupAlgorithmVersion.Version_2004_01 : BackupAlgorithmVersion.Version_2003_01);
		}

		/// <summary>
		/// Returns special (temporary) file name according to a given file type.
		/// </summary>
		/// <param name="fileName">File name.</param>
		/// <param name="fileStoreType">File type.</param>
		/// <returns>Special file name.</returns>
		public static string GetSpecialFileName(string fileName, BackupFileStoreType fileStoreType)
		{
			return GetSpecialFileName(fileName, fileStoreType, 0, false);
		}

		/// <summary>
		/// Returns special (temporary) file name according to a given file type.
		/// </summary>
		/// <param name="fileName">File name.</param>
		/// <param name="fileStoreType">File type.</param>
		/// <param name="version">File version.</param>
		/// <returns>Special file name.</returns>
		public static string GetSpecialFileName(string fileName, BackupFileStoreType fileStoreType, int version)
		{
			return GetSpecialFileName(fileName, fileStoreType, version, true);
		}

		private static string GetSpecialFileName(string fileName, BackupFileStoreType fileStoreType, int version, bool addVersion)
		{
			StringBuilder sb = new StringBuilder(fileName);
			if (addVersion)
			{
				sb.Append('.');
				sb.Append(version.ToString());
			}
			string ext = FileVersioningHelper.GetFileStoreExtention(fileStoreType);
			if (!string.IsNullOrEmpty(ext))
			{
				sb.Append(ext);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Returns simple file name.
		/// </summary>
		/// <param name="fileName">Source file name.</param>
		/// <param name="clearVersion">If true the result doesn't contain file version.</param>
		/// <returns>Simple file name.</returns>
		public static string GetUsualFileName(string fileName, bool clearVersion = false)
		{
			string usualFileName = fileName;
			SpecialFileNameData d;
			int version;
			if (IsSpecialFile(fileName, out d) && GetFileStoreType(fileName) != BackupFileStoreType.Normal && int.TryParse(d.VersionPart, out version))
			{
				usualFileName = GetSpecialFileName(d.NamePart, BackupFileStoreType.Normal, version, !clearVersion);
			}
			return usualFileName;
		}
	}
}
