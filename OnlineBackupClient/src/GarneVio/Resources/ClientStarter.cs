/*
 * Waits up to one hour on a named auto-reset event that any account may signal, then launches a
 * program directly, without the shell.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Diagnostics;

namespace GarneVio.Resources
{
	public class ClientStarter
	{
		static void Main()
		{
			var everyoneSecurityIdentifier = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
			// Granting Modify and Synchronize to the world SID lets processes under any user set
			// the event and wait on it.
			var eventWaitHandleAccessRule = new EventWaitHandleAccessRule(everyoneSecurityIdentifier, (EventWaitHandleRights.Modify | EventWaitHandleRights.Synchronize), AccessControlType.Allow);
			var eventWaitHandleSecurity = new EventWaitHandleSecurity();
			eventWaitHandleSecurity.AddAccessRule(eventWaitHandleAccessRule);

			bool created;
			var singleInstanceEvent = new EventWaitHandle(false,
				EventResetMode.AutoReset, @"EventName0", out created, eventWaitHandleSecurity);
			// Returns on a signal or after one hour; the result is ignored, so the program starts
			// either way.
			singleInstanceEvent.WaitOne(TimeSpan.FromHours(1));

			var process = new Process();
			process.StartInfo = new ProcessStartInfo(@"ApplicationPath0");
			process.StartInfo.UseShellExecute = false;
			process.Start();
		}
	}
}
