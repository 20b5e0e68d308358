using System;

namespace GarneVio.Business.Common
{
    [Serializable]
    public struct OverwriteState
    {
        /// <summary>
        /// Последнее действие пользователя при подтверждении замены
        /// </summary>
        public OverwriteStatus Status;
        /// <summary>
        /// Применить последнее действие пользователя ко всем существующим файлам
        /// </summary>
        public bool ApplyToAll;

        public OverwriteState(OverwriteStatus status, bool applyToAll)
        {
            Status = status;
            ApplyToAll = applyToAll;
        }
    }
}
