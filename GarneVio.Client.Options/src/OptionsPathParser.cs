using System;

namespace GarneVio.Client.Options
{
    public class OptionsPathParser
    {
        public static void ParseOptionsDialogPath(string path, out string dialog, out string[] nodes)
        {
            dialog = string.Empty;
            nodes = null;

            char[] separator = "/".ToCharArray();

            dialog = path.Substring(0, path.IndexOf("://"));
            string nodePath = path.Substring(path.IndexOf("://") + 3);
            // Empty segments are kept, so a trailing slash adds an empty last node.
            nodes = nodePath.Split(separator);
        }

        public static string GetOptionsDialogName(string path)
        {
            string dialog;
            string[] nodes;

            ParseOptionsDialogPath(path, out dialog, out nodes);

            return dialog;
        }

        public static string[] GetOptionsDialogNodes(string path)
        {
            string dialog;
            string[] nodes;

            ParseOptionsDialogPath(path, out dialog, out nodes);

            return nodes;
        }
    }
}
