/*
 * Manages a "Cash" folder under the process's current working directory by building its path,
 * creating it when absent and emptying it. Because the path depends on
 * Environment.CurrentDirectory, changing the working directory makes all three calls act on a
 * different folder.
 */
namespace GarneVio.Business.Backuper
{
    using System;
    using System.IO;

    public class CashDirectoryHelper
    {
        public static void CreateCashDirectory()
        {
            if (!Directory.Exists(GetCashDirectory()))
            {
                Directory.CreateDirectory(GetCashDirectory());
            }
        }

        public static string GetCashDirectory()
        {
            return Path.Combine(Environment.CurrentDirectory, "Cash");
        }

        public static void ClearCashDirectory()
        {
            string cashDirectory = GetCashDirectory();
            if (Directory.Exists(cashDirectory))
            {
                foreach (string filePath in Directory.GetFiles(cashDirectory))
                {
                    // GetFiles returns rooted paths here, so Path.Combine yields filePath
                    // unchanged.
                    File.Delete(Path.Combine(cashDirectory, filePath));
                }
                string[] directories = Directory.GetDirectories(cashDirectory);
                for (int i = 0; i < directories.Length; i++)
                {
                    // Each subfolder is removed recursively with its contents; the Cash folder
                    // itself is kept.
                    Directory.Delete(Path.Combine(cashDirectory, directories[i]), true);
                }
            }
        }
    }
}
