/*
 * Exception carrying a numeric error code and an optional description, both read-only after
 * construction. Description is null when only the code is given, and no message is passed to the
 * base Exception.
 */
using System;

namespace GarneVio.Business.Exceptions
{
    public class DriveMapException : Exception
    {
        private int errorCode;
        private string description;

        public int ErrorCode
        {
            get { return errorCode; }
        }

        public string Description
        {
            get { return description; }
        }

        public DriveMapException(int errorCode)
        {
            this.errorCode = errorCode;
        }

        public DriveMapException(int errorCode, string description)
        {
            this.errorCode = errorCode;
            this.description = description;
        }
    }
}
