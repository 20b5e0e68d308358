/*
 * ApplicationException subtype with no extra members; callers tell it apart only by its type.
 */
using System;

namespace GarneVio.Business.Backuper.CheckSum
{
    public class ChecksumIsEmptyException : ApplicationException
    {
        public ChecksumIsEmptyException()
            : base()
        {

        }
    }
}
