using System;

namespace GarneVio.Client.Explorer.Enums
{
    /// <summary>
    /// Defines ColumnType enum
    /// </summary>
    enum ColumnType :uint
    {
        /// <summary>
        /// String
        /// </summary>
        String = 0,
        /// <summary>
        /// Number
        /// </summary>
        Number,
        /// <summary>
        /// Boolean
        /// </summary>
        Boolean,
        /// <summary>
        /// Date
        /// </summary>
        Date,
        /// <summary>
        /// Time
        /// </summary>
        Time,
        /// <summary>
        /// Date Time
        /// </summary>
        DateTime

    }
}
