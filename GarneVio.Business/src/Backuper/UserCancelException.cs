using System;
using GarneVio.KnownObjects;
using GarneVio.Resources;

namespace GarneVio.Business.Backuper
{
    /// <summary>
    /// Exception to signal cancel action by user
    /// </summary>
    public class UserCancelException : ApplicationException
    {
        /// <summary>
        /// Description/resource of cancel action
        /// </summary>
        public string Description { get; private set; }
        /// <summary>
        /// Severity of cancel action
        /// </summary>
        public Severity CancelSeverity { get { return Severity.LIGHT_ERROR; } }
        /// <summary>
        /// Constructor
        /// </summary>
        public UserCancelException() : this(null) { }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="resource">action description</param>
        public UserCancelException(string resource) : base(UserCancelException.GetMessage())
        {
            Description = resource;
        }
        /// <summary>
        /// Returns message of exception
        /// </summary>
        /// <returns></returns>
        public static string GetMessage()
        {
            return ResourceStrings.GetString("ACTION_CANCELED_BY_USER");
        }
    }
}
