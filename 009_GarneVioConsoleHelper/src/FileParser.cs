namespace GarneVio.ConsoleHelper
{
    using System;
    using System.Collections;
    using System.IO;

    using GarneVio.ConsoleHelper.Base;
    using GarneVio.ConsoleHelper.Commands;

    public class FileParser
    {
        FileVersionParameters ParseFileLine(string input)
        {
            FileVersionParameters commandParameters = null;

            int ind = input.IndexOf(" ");
            if (ind > 0)
            {
                string version = input.Substring(0, ind);
                string filename = input.Substring(ind + 1);

                int restore;
                VersionType type;
                Helper.GetVersion(version, out type, out restore);

                commandParameters = new FileVersionParameters(filename, type, restore);
            }

            return commandParameters;
        }

        public ArrayList GetItemsFromStream(StreamReader reader)
        {
            ArrayList items = new ArrayList();

            string line;
            while ((line = reader.ReadLine()) != null)
            {
                FileVersionParameters item = this.ParseFileLine(line);
                items.Add(item);
            }

            return items;
        }

        public ArrayList GetItemsFromFile(string file)
        {
            StreamReader reader = File.OpenText(file);
            ArrayList items;
            try
            {
                items =  this.GetItemsFromStream(reader);
            }
            finally
            {
                reader.Close();
            }

            return items;
        }

        public static void GetVersion(string versionValue, out VersionType type, out int versionNumber)
        {
            versionNumber = 0;

            switch (versionValue.ToUpper())
            {
                case "ALL":
                    type = VersionType.All;
                    break;

                case "LAST":
                    type = VersionType.Last;
                    break;
                default:
                    type = VersionType.Number;
                    versionNumber = int.Parse(versionValue);
                    break;
            }
        }
    }
}
