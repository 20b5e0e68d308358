/*
 * Small static helpers that build a service address from a server name, escape pipe characters in
 * file names, and block until a Windows service reaches a given status.
 */
using System.ServiceProcess;
using System.Threading;

namespace GarneVio.Business.Helpers
{
    public class ConsoleHelper
    {
        public static string GetServiceReferense(string server)
        {
            // A null server yields just the service path. For example, \\srv becomes //srv
            // followed by the service path.
            if (server == null)
                server = string.Empty;

            // Replace backslashes with slashes.
            server = server.Replace("\\", "/");

            // Append the service path.
            server += @"/GarneVioService/BackupService.svc";

            return server;
        }

        public static string EncodeFileName(string name)
        {
            // Escape the file and path with a \ for the pipe character
            return name.Replace("|", "\\|");
        }

        public static void WaitForStatus(ServiceController service, ServiceControllerStatus requiredStatus)
        {
            if (service == null)
                return;
            int count = 0;
            // Polls every 100 ms and calls Refresh, because Status stays cached until refreshed.
            // It gives up after 101 polls, about 10 seconds.
            while (!service.Status.Equals(requiredStatus))
            {
                Thread.Sleep(100);

                count++;
                if (count > 100)
                    break;

                service.Refresh();
            }

            // This 8-second pause runs whether or not the required status was reached.
            Thread.Sleep(8000);
        }
    }
}
