/*
 * ApplicationException subtype for account errors, built with or without a message.
 */
using System;

namespace GarneVio.Entities.Settings
{
    public class AccountException : ApplicationException
    {
        public AccountException()
        {
        }

        public AccountException(string message)
            : base(message)
        {
        }
    }
}
