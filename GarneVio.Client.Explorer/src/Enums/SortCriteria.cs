/*
 * Keys a listing can be sorted by, numbered from 0 (Name) to 4 (ModifiedDate).
 */
using System;

namespace GarneVio.Client.Explorer.Enums
{
    public enum SortCriteria
    {
        Name = 0,
        Size,
        Type,
        CreationDate,
        ModifiedDate
    }

}
