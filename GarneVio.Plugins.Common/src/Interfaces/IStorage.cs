/*
 * Access to backed-up storage for one computer: listing directories and files, reading or
 * downloading a file at a version, finding versions before a date, and deleting versions, files,
 * folders or garbage. Version parameters default to -1 and encodings to null, leaving their
 * meaning to implementations.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GarneVio.Plugins.Common.Interfaces
{
	public interface IStorage
	{
		string ComputerName { get; }

		int? GetRetentionValue(string filePath, string fileName);

		IList<string> GetDirectories(string path);

		IList<string> GetFiles(string path);

		string DownloadFile(string filePath, string fileName, int version = -1);

		string GetFileVersionContent(string filePath, string fileName, int version = -1, Encoding encoding = null);

		Dictionary<int, string> GetAllFileVersionsContent(string filePath, string fileName, Encoding encoding = null);

		int GetVersionBeforeDate(string filePath, string fileName, DateTime date);

		IList<int> GetVersionsBeforeDate(string filePath, string fileName, DateTime date);

		void DeleteVersions(Dictionary<string, DateTime> toDelete);

		void DeleteFile(string filePath, string fileName, int version);

		void DeleteFolder(string path);

		void DeleteGarbage(string folderPath, Dictionary<string, List<DateTime>> mapFileToVersions);

		IList<T> GetFileVersions<T>(string filePath, string fileName);
	}
}
