/*
 * Pairs a SQL Server plugin's configuration with its backend so the two travel together as one
 * value; the parameterless constructor leaves both fields null.
 */
using GarneVio.Plugins.SQLServer;

namespace GarneVio.Business.Common
{
    /// <summary>
    /// Класс для удобства использования в программе.
    /// </summary>
    public class SqlServerPlugin
    {
        public SQLServerConfig SqlServerConfig;
        public SQLServerBackend SqlServerBackend;

        public SqlServerPlugin()
        {
        }

        public SqlServerPlugin(SQLServerConfig sqlServerConfig, SQLServerBackend sqlServerBackend)
        {
            SqlServerConfig = sqlServerConfig;
            SqlServerBackend = sqlServerBackend;
        }
    }
}
