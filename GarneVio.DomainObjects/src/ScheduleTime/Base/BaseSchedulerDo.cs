using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace GarneVio.DomainObjects.ScheduleTime.Base
{
    /// <summary>
    /// base scheduler schedule warpper
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "BaseScheduler")]
    [ComVisible(false)]
    public abstract class BaseSchedulerDo
    {
        private DateTime _taskCreateTime;
        private DateTime _lastSchedulingModified;
        private DateTime _lastStart;

        /// <summary>
        /// Gets or sets the task create time.
        /// </summary>
        [ComVisible(false)]
        public DateTime TaskCreateTime
        {
            [ComVisible(false)]
            get => _taskCreateTime;
            [ComVisible(false)]
            set => _taskCreateTime = value;
        }

        /// <summary>
        /// Gets or sets the last scheduler modified.
        /// </summary>
        [ComVisible(false)]
        public DateTime LastSchedulingModified
        {
            [ComVisible(false)]
            get => _lastSchedulingModified;
            [ComVisible(false)]
            set => _lastSchedulingModified = value;
        }

        /// <summary>
        /// Gets or sets the last start.
        /// </summary>
        /// <value>The last start.</value>
        [ComVisible(false)]
        public DateTime LastStart
        {
            [ComVisible(false)]
            get => _lastStart;
            [ComVisible(false)]
            set => _lastStart = value;
        }

    }
}
