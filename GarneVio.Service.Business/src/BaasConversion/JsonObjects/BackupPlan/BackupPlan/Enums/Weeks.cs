/*
 * Flags enumeration of the first four weeks, for backup plan JSON objects.
 */
using System;

namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan.Enums
{
    [Flags]
    public enum Weeks
    {
        First = 254,
        Second = 253,
        Third = 251,
        Fourth = 247,
    }
}
