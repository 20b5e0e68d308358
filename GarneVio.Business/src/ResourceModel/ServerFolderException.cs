/*
 * Exception that carries a message together with its causing inner exception.
 */
using System;

namespace GarneVio.Business.ResourceModel
{
    public class ServerFolderException : Exception
    {
        public ServerFolderException(string message, Exception innerException) : base(message, innerException) { }
    }
}
