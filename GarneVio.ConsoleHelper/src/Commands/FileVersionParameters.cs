/*
 * Describes one server file and which of its versions to act on, stored in the base indexer under
 * the protected key names. The one-argument constructor asks for the last version, and both short
 * constructors use NotHaveNumberVersion as the number. Validate checks the path first, then
 * requires a positive version number only when the type is VersionType.Number.
 */
using System;
using GarneVio.ConsoleHelper.Base;
using GarneVio.ConsoleHelper.Exceptions;

namespace GarneVio.ConsoleHelper.Commands
{
    public class FileVersionParameters : CommandParameters,IVerifier
    {
        #region Fields
        /// <summary>
        /// Placeholder number for version types that do not select by number; Validate rejects it
        /// only when the type is Number.
        /// </summary>
        public const int NotHaveNumberVersion = 0;

        protected const string FullPathParameterName = "FullPath";
        protected const string VersionTypeParameterName = "VersionType";
        protected const string VersionNumberParameterName = "VersionNumber";
		protected const string VersionNumberRule = "Version number must be greater than zero.";
        #endregion

        #region Constructors

        public FileVersionParameters() : this(String.Empty, VersionType.Number, NotHaveNumberVersion)
        { }

        public FileVersionParameters(string fullPath) : this(fullPath, VersionType.Last, NotHaveNumberVersion)
        { }

        public FileVersionParameters(string fullPath, VersionType type, int versionNumber)
        {
            this[FullPathParameterName] = fullPath;
            this[VersionTypeParameterName] = type;
            this[VersionNumberParameterName] = versionNumber;
        }


        #endregion

        #region Public properties

        public string FullPath
        {
            get { return this[FullPathParameterName] as string; }
        }

        public VersionType VersionType
        {
            get { return (VersionType) this[VersionTypeParameterName]; }
        }

        /// <summary>
        /// One-based: RestoreCommand reads versions[VersionNumder - 1], so 2 selects the second
        /// entry of the version list.
        /// </summary>
        public int VersionNumder
        {
            get { return (int)this[VersionNumberParameterName]; }
        }
        #endregion
        #region IVerifier Members

        public void Validate()
        {
            if(!Helper.IsContainsData(FullPath))
            {
                throw new VerifyException("Path");
            }
            if (VersionType == VersionType.Number && VersionNumder <= 0)
            {
				throw new RuleException( VersionNumberRule );
            }
        }

        #endregion
    }
}
