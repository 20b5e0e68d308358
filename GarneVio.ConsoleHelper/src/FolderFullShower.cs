/*
 * Renders computers, folders and files as one line of six |-separated fields: symbol, name, size,
 * created, changed and version count. Symbols and GetName come from FolderShower.
 */
namespace GarneVio.ConsoleHelper
{
    using System.Globalization;
    using GarneVio.Business.ResourceModel;
    using GarneVio.GarneVioWebService.GarneVioServiceReference;

    public class FolderFullShower : FolderShower
    {
        const string FileFormat = "{0}|{1}|{2}|{3}|{4}|{5}";
        const string DateFormat = "MM/dd/yyyy HH:mm:ss";

        #region Overrides of FolderShower

        public override string Render(string comp)
        {
            // Computers and folders have no size or dates, so fields three to five are 0 and the
            // version count is 1.
            return string.Format(FileFormat, FolderSymbol, comp, 0, 0, 0, 1);
        }

        public override string Render(ServerFolder folder)
        {
            return string.Format(FileFormat, FolderSymbol, GetName(folder), 0, 0, 0, 1);
        }

        public override string Render(ServerFile file)
        {
            // Without a chosen version the dates are 0 and the last field is the file's total
            // number of versions.
            return string.Format(FileFormat, FileSymbol, GetName(file), file.Size, 0, 0, file.NumberOfVersions);
        }

        public string Render(ServerFile file, FileInformation fileVersion, int version)
        {
            // Dates use a month-first, 24-hour pattern in the invariant culture, so output doesn't
            // depend on the machine's locale; the last field is the given version number.
            return string.Format(FileFormat, FileSymbol, GetName(file), fileVersion.Size,
                fileVersion.dateCreated.ToString(DateFormat, CultureInfo.InvariantCulture),
                fileVersion.dateChanged.ToString(DateFormat, CultureInfo.InvariantCulture),
                version);
        }

        #endregion
    }
}
