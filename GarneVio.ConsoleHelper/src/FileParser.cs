/*
 * Reads a list of file versions into an ArrayList of FileVersionParameters, one per line, each
 * line holding a version, a space and a file name. GetItemsFromFile opens and closes the file and
 * delegates to GetItemsFromStream, which parses each line with ParseFileLine.
 */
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

            // Splits at the first space, so file names may contain spaces: "LAST my file.txt"
            // gives version LAST and name "my file.txt". A line with no space, or one starting
            // with a space, yields null, which is still added to the list.
            int spaceIndex = input.IndexOf(" ");
            if (spaceIndex > 0)
            {
                string version = input.Substring(0, spaceIndex);
                string filename = input.Substring(spaceIndex + 1);

                int versionNumber;
                VersionType type;
                Helper.GetVersion(version, out type, out versionNumber);

                commandParameters = new FileVersionParameters(filename, type, versionNumber);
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
                // Closing in finally releases the file even when parsing throws.
                reader.Close();
            }

            return items;
        }

        /// <summary>
        /// Matching ignores case, so "all" gives All. All and Last leave versionNumber at 0, and
        /// any other text goes through int.Parse, which throws on non-numeric input.
        /// </summary>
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
