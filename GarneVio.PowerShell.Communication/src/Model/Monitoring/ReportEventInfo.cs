/*
 * Data contract that records when an event happened, which task and process it came from, and the
 * task's creation date.
 */
using System;
using System.Runtime.Serialization;

namespace GarneVio.PowerShell.Communication.Model.Monitoring
{
    [DataContract]
    public class ReportEventInfo
    {
        [DataMember] public DateTime EventDate { get; set; }
        [DataMember] public string TaskId { get; set; }
        [DataMember] public string TaskName { get; set; }
        [DataMember] public DateTime TaskCreationDate { get; set; }
        [DataMember] public long ProcessId { get; set; }
    }
}
