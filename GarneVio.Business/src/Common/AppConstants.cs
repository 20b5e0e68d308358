using System;

namespace GarneVio.Business.Common
{
    public static class AppConstants
    {
        /// <summary>
        /// Delay before the first automatic start of a missed task.
        /// </summary>
        public static readonly TimeSpan FirstAutoStartInterval = TimeSpan.FromMinutes(5);
    }
}
