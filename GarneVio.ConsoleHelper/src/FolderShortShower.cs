/*
 * Renders folders and files as a one-letter type marker, a pipe and a name, for example "D|"
 * followed by the encoded folder name.
 */
namespace GarneVio.ConsoleHelper
{
    using GarneVio.Business.ResourceModel;

    public class FolderShortShower : FolderShower
    {
        const string FileFormat = "{0}|{1}";

        #region Overrides of FolderShower

        /// <summary>
        /// The name given here is used as is, without Helper.EncodeFileName.
        /// </summary>
        public override string Render(string comp)
        {
            return string.Format(FileFormat, FolderSymbol, comp);
        }

        public override string Render(ServerFolder folder)
        {
            return string.Format(FileFormat, FolderSymbol, GetName(folder));
        }

        public override string Render(ServerFile file)
        {
            return string.Format(FileFormat, FileSymbol, GetName(file));
        }

        #endregion
    }
}
