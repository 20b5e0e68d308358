/*
 * ApplicationException subtype that carries only a message.
 */
using System;

namespace GarneVio.Entities
{
    public class SecretKeyException : ApplicationException
    {
        public SecretKeyException(string message)
            : base(message)
        {
        }
    }
}
