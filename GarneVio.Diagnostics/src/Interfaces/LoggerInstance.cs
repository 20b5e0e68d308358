/*
 * Logger names; each member's text keys a service and log4net logger.
 */
namespace GarneVio.Diagnostics.Interfaces
{
    public enum LoggerInstance { Scheduler, main4NetLogger, ServiceState, LocalFile, FTP }
}
