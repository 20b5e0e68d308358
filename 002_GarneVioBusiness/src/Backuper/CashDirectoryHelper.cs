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
                foreach (string str2 in Directory.GetFiles(cashDirectory))
                {
                    File.Delete(Path.Combine(cashDirectory, str2));
                }
                string[] directories = Directory.GetDirectories(cashDirectory);
                for (int i = 0; i < directories.Length; i++)
                {
                    string str3 = directories[i];
                    Directory.Delete(Path.Combine(cashDirectory, str3), true);
                }
            }
        }
    }
}
