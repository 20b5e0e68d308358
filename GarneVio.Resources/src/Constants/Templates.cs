namespace GarneVio.Resources.Constants {
    /// <summary>
    /// Contains template strings for creating Uri's, file names,
    /// or anything that requires a format definition.
    /// </summary>
    public sealed class Templates {
        /// <summary>
        /// Copyright information template. 
        /// First argument is current date, second is copyright statement.
        /// </summary>
        public const string Copyright = "Copyright © 2006 - {0:0000} {1}";

        /// <summary>
        /// Used to create the Uri where an XML file resides
        /// containing information about the Oem's application updates.
        /// {0} is a web server url, {1} is a version.
        /// </summary>
        public const string UpdateUrl = "{0}/{1}.xml";
    }
}
