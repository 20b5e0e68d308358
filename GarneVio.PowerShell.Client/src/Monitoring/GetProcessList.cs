/*
 * An internal class with no members or base type, so PowerShell cannot load it as a cmdlet.
 */
using System.Management.Automation;
using GarneVio.PowerShell.Communication.Client;


namespace GarneVio.PowerShell.Client.Monitoring
{
    internal class GetProcessList
    {
    }
}
