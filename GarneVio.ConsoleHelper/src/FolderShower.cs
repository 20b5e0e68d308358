/*
 * Base for rendering server folders and files as text. Subclasses choose the layout and call
 * GetName, which picks the short or full name according to ShowFullName and encodes it.
 */
namespace GarneVio.ConsoleHelper
{
    using GarneVio.Business.ResourceModel;

    public abstract class FolderShower
    {
        #region Members

        public bool ShowFullName { get; set; }
        protected const string FolderSymbol = "D";
        protected const string FileSymbol = "F";

        #endregion

        #region Public Methods

        public abstract string Render(string comp);

        public abstract string Render(ServerFolder folder);

        public abstract string Render(ServerFile file);
        #endregion

        #region Protected Methods

        /// <summary>
        /// With ShowFullName, a folder uses FullPath instead of Name, while a file uses Name
        /// instead of FileName.
        /// </summary>
        protected string GetName(ServerFolder folder)
        {
            string name = folder.Name;
            if (ShowFullName)
            {
                name = folder.FullPath;
            }

            return Helper.EncodeFileName(name);
        }

        protected string GetName(ServerFile file)
        {
            string name = file.FileName;
            if (ShowFullName)
            {
                name = file.Name;
            }

            return Helper.EncodeFileName(name);
        }
        #endregion
    }
}
