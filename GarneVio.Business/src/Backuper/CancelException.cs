/*
 * Exception that carries why a backup was cancelled, a localized message chosen from that reason,
 * an optional description and a severity.
 */
using System;
using GarneVio.KnownObjects;
using GarneVio.Resources;
using GarneVio.ZipLib;

namespace GarneVio.Business.Backuper
{
    public class CancelException : Exception
    {
        public BackuperCancelReason Reason { get; private set; }
        public string Description { get; private set; }

        /// <summary>
        /// Only ApplicationTerminated is a Warning; ConnectionBroken and every other reason are
        /// Error.
        /// </summary>
        public Severity CancelSeverity
        {
            get
            {
                switch (Reason)
                {
                    case BackuperCancelReason.ConnectionBroken:
                        return Severity.Error;
                    case BackuperCancelReason.ApplicationTerminated:
                        return Severity.Warning;
                    default:
                        return Severity.Error;
                }
            }
        }

        /// <summary>
        /// Chains to the two-argument constructor with null, so Description is null.
        /// </summary>
        public CancelException(BackuperCancelReason reason)
            : this(reason, null)
        {
            Reason = reason;
        }

        public CancelException(BackuperCancelReason reason, string resource)
            : base(GetMessage(reason))
        {
            Reason = reason;
            Description = resource;
        }

        /// <summary>
        /// ConnectionBroken and ApplicationTerminated get their own resource keys, and any other
        /// reason falls back to the generic ACTION_CANCELED key. ResourceStrings then resolves the
        /// chosen key to text.
        /// </summary>
        public static string GetMessage(BackuperCancelReason reason)
        {
            string msg = "ACTION_CANCELED";
            switch (reason)
            {
                case BackuperCancelReason.ConnectionBroken:
                    msg = "ACTION_CANCELED_BY_CONNECTION";
                    break;
                case BackuperCancelReason.ApplicationTerminated:
                    msg = "ACTION_CANCELED_BY_TERMINATION";
                    break;
            }
            return ResourceStrings.GetString(msg);
        }
    }
}
