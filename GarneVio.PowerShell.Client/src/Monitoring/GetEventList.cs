/*
 * Cmdlet Get-EventList fetches event messages from the shared ClientHelper and writes each
 * MessageInfo to the pipeline separately, so callers receive individual items rather than one
 * list.
 */
using System.Collections.Generic;
using System.Management.Automation;
using GarneVio.PowerShell.Communication.Client;
using GarneVio.PowerShell.Communication.Model.Monitoring;


namespace GarneVio.PowerShell.Client.Monitoring
{
    [Cmdlet(VerbsCommon.Get, "EventList")]
    [OutputType(typeof(MessageInfo), typeof(List<MessageInfo>))]
    public class GetEventList : PSCmdlet
    {
        protected override void ProcessRecord()
        {
            var messageInfos = ClientHelper.Instance.GetEventList();

            // A null result yields no output and no error.
            if (messageInfos != null)
            {
                foreach (var messageInfo in messageInfos)
                {
                    WriteObject(messageInfo);
                }
            }
        }
    }
}
