/*
 * Command error holding the rejected uid value; its handler prints a fixed message that leaves the
 * value out.
 */
using GarneVio.ConsoleHelper.Base;

namespace GarneVio.ConsoleHelper.Exceptions
{
    public class WrongUidException : CommandException
    {
        public string Uid { get; private set; }

        public WrongUidException(string uidValue)
        {
            Uid = uidValue;
        }
    }
}
