using System;
using System.Runtime.InteropServices;

namespace GarneVio.DomainObjects.Resources
{
    /// <summary>
    /// Sql Resource stored data
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    public class SqlResourceDo : ResourceDo
    {
        private ForceFullBackupType _forceFullBackupType;
        private string _sqlServer;
        private bool _createCopyOnly;

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlResourceDo"/> class.
        /// </summary>
        public SqlResourceDo()
        {
            CreateCopy = false;
            ForceBackupMethod = ForceFullBackupType.Auto;
        }

        /// <summary>
        /// Incremental/Differential Type
        /// </summary>
        [ComVisible(false)]
        public ForceFullBackupType ForceBackupMethod
        {
            [ComVisible(false)]
            get => _forceFullBackupType;
            [ComVisible(false)]
            set => _forceFullBackupType = value;
        }

        /// <summary>
        /// Gets or sets the SQL server.
        /// </summary>
        /// <value>The SQL server.</value>
        [ComVisible(false)]
        public string SqlServer
        {
            [ComVisible(false)]
            get => _sqlServer;
            [ComVisible(false)]
            set => _sqlServer = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [create copy only].
        /// </summary>
        /// <value><c>true</c> if [create copy only]; otherwise, <c>false</c>.</value>
        [ComVisible(false)]
        public bool CreateCopy
        {
            [ComVisible(false)]
            get => _createCopyOnly;
            [ComVisible(false)]
            set => _createCopyOnly = value;
        }
    }
}
