/*
 * Flags enumeration of the days of the week, plus an All value, for backup plan JSON objects.
 */
using System;
namespace GarneVio.Service.Business.BaasConversion.JsonObjects.BackupPlan.BackupPlan.Enums
{
    [Flags]
    public enum Days
    {
        Sunday = 126,
        Monday = 125,
        Tuesday = 123,
        Wednesday = 119,
        Thursday = 111,
        Friday = 95,
        Saturday = 63,
        All = 127
    }
}
