/*
 * Exception that carries a message plus the inner exception that caused it.
 */
using System;

namespace GarneVio.Business.ResourceModel
{
    public class ServerFileException : Exception
    {
        public ServerFileException(string message, Exception innerException) : base(message, innerException) { }
    }
}
