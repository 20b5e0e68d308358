/*
 * An internal class with no members or base type, so it declares no cmdlet.
 */
using System.Management.Automation;
using GarneVio.PowerShell.Communication.Client;

namespace GarneVio.PowerShell.Client.Process
{
    internal class StopProcessByID
    {
    }
}
