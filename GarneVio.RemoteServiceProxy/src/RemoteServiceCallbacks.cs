/*
 * Receives notifications and questions from the remote service and hands them to local
 * subscribers. Each Raise method forwards its arguments to the matching event. Each Get or Is
 * method asks a settable Func property for an answer, and falls back to a default value when no
 * Func is assigned. The CallbackBehavior settings let callbacks run at the same time on service
 * threads, without being moved to a UI synchronization context. Subscribers must therefore handle
 * threading themselves. The two Subscribe methods add a handler only if it is not already
 * subscribed, so a repeated call is harmless.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using GarneVio.Business.Backuper;
using GarneVio.Business.Common;
using GarneVio.Business.Scheduler.Abstract;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Client.Shared.Update;
using GarneVio.Entities;
using GarneVio.Entities.Settings;
using GarneVio.RemoteServices;

namespace GarneVio.RemoteServiceProxy
{
	/// <summary>
	/// Represents class that owns callback methods of remote service and IRemoteServiceEvents interface.
	/// </summary>
	[CallbackBehavior(
		ConcurrencyMode = ConcurrencyMode.Multiple,
		UseSynchronizationContext = false)]
	public class RemoteServiceCallbacks : IRemoteServiceCallbacks, IRemoteServiceEvents
	{
		/// <summary>
		/// Invokes when account info was changed
		/// </summary>
		public void RaiseAccountInfoChanged(IAccountInfo accountInfo)
		{
			// If nothing is subscribed, the notification is silently dropped; every Raise method
			// below uses this check-then-invoke pattern. Subscribers run synchronously on the
			// calling thread, so an exception from one of them propagates out of this callback.
			if (AccountInfoChanged != null)
			{
				AccountInfoChanged(accountInfo);
			}
		}

		/// <summary>
		/// Invokes when application status was changed
		/// </summary>
		public void RaiseAppStatusChanged(IAppStatus appStatus)
		{
			if (AppStatusChanged != null)
			{
				AppStatusChanged(appStatus);
			}
		}

		/// <summary>
		/// Invokes when service needs to reboot
		/// </summary>
		public void RaiseRebootRequired()
		{
			if (RebootRequired != null)
			{
				RebootRequired();
			}
		}

		/// <summary>
		/// Invokes when client needs to know if the passwords are sent by email to him.
		/// </summary>
		public void RaisePasswordByEmailSent()
		{
			if (PasswordByEmailSent != null)
			{
				PasswordByEmailSent();
			}
		}

		/// <summary>
		/// Invokes when client needs to know if the key is sent by email to him.
		/// </summary>
		public void RaiseKeyByEmailSent()
		{
			if (KeyByEmailSent != null)
			{
				KeyByEmailSent();
			}
		}

		/// <summary>
		/// Invokes when log count of Log Queue was changed.
		/// </summary>
		public void RaiseLogQueueChanged()
		{
			if (LogQueueChanged != null)
			{
				LogQueueChanged();
			}
		}

		/// <summary>
		/// Invokes when message 'new error(es) are occurred' was received
		/// </summary>
		public void RaiseClientMessageReceived(ClientMessage message)
		{
			if (ClientMessageReceived != null)
			{
				ClientMessageReceived(message);
			}
		}

		/// <summary>
		/// Invokes when report is added.
		/// </summary>
		public void RaiseReportAdded()
		{
			if (ReportAdded != null)
			{
				ReportAdded();
			}
		}

		/// <summary>
		/// Invokes when report is added.
		/// </summary>
		public void RaiseReportAdded(ClientMessage message)
		{
			// This overload raises the same parameterless ReportAdded event as the one above. The
			// message argument is not forwarded, so subscribers cannot tell the two overloads
			// apart.
			if (ReportAdded != null)
			{
				ReportAdded();
			}
		}

		/// <summary>
		/// Invokes when service settings were changed
		/// </summary>
		/// <param name="changed">Changed service settings.</param>
		public void RaiseServiceSettingsChanged(ServiceSettings changed)
		{
			if (ServiceSettingsChanged != null)
			{
				ServiceSettingsChanged(changed);
			}
		}

		/// <summary>
		/// Invokes when new version is available
		/// </summary>
		public void RaiseUpdateAvailable(Version version)
		{
			if (UpdateAvailable != null)
			{
				UpdateAvailable(version);
			}
		}

		/// <summary>
		/// Invokes when status of update was changed
		/// </summary>
		public void RaiseUpdateProcessChanged(UpdateStatus status, long downloadBytes, long length)
		{
			// Arguments are passed in the event's declared order: status, then downloaded bytes,
			// then total length. A subscriber computing progress would divide the second value by
			// the third, for example 512 of 2048 bytes gives 25 percent.
			if (UpdateProcessChanged != null)
			{
				UpdateProcessChanged(status, downloadBytes, length);
			}
		}

		/// <summary>
		/// Invokes when notification occured
		/// </summary>
		public void RaiseUpdateNotificationOccurred(string message)
		{
			if (UpdateNotificationOccurred != null)
			{
				UpdateNotificationOccurred(message);
			}
		}

		/// <summary>
		/// Invokes when error(s) occurred while updating process
		/// </summary>
		public void RaiseUpdateErrorOccurred()
		{
			if (UpdateErrorOccurred != null)
			{
				UpdateErrorOccurred();
			}
		}

		/// <summary>
		/// Like RaiseTasksLoaded below, this carries no data; subscribers only learn that the save
		/// happened.
		/// </summary>
		public void RaiseTasksSaved()
		{
			if (TasksSaved != null)
			{
				TasksSaved();
			}
		}

		public void RaiseTasksLoaded()
		{
			if (TasksLoaded != null)
			{
				TasksLoaded();
			}
		}

		public void RaiseTaskCounted(AbstractSchedulePluginTask task)
		{
			if (TaskCounted != null)
			{
				TaskCounted(task);
			}
		}

		/// <summary>
		/// The order is task name, size, then file count; both numbers share the type long, so
		/// swapping them at a call site would still compile.
		/// </summary>
		public void RaiseTaskCounting(string taskName, long size, long filesCount)
		{
			if (TaskCounting != null)
			{
				TaskCounting(taskName, size, filesCount);
			}
		}

		public void RaiseTestCompleteDataUpdated(Dictionary<string, object> data)
		{
			if (TestCompleteDataUpdated != null)
			{
				TestCompleteDataUpdated(data);
			}
		}

		/// <summary>
		/// The untyped payload is passed by reference, as received, to subscribers. The backup,
		/// restore and delete start, finish and progress methods all share this shape, so
		/// subscribers must cast it themselves.
		/// </summary>
		public void RaiseBackupProcessStarted(object value)
		{
			if (BackupProcessStarted != null)
			{
				BackupProcessStarted(value);
			}
		}

		public void RaiseBackupProcessFinished(object value)
		{
			if (BackupProcessFinished != null)
			{
				BackupProcessFinished(value);
			}
		}

		public void RaiseBackupProgressUpdated(object value)
		{
			if (BackupProgressUpdated != null)
			{
				BackupProgressUpdated(value);
			}
		}

		public void RaiseRestoreProcessStarted(object value)
		{
			if (RestoreProcessStarted != null)
			{
				RestoreProcessStarted(value);
			}
		}

		public void RaiseRestoreProcessFinished(object value)
		{
			if (RestoreProcessFinished != null)
			{
				RestoreProcessFinished(value);
			}
		}

		public void RaiseRestoreProgressUpdated(object value)
		{
			if (RestoreProgressUpdated != null)
			{
				RestoreProgressUpdated(value);
			}
		}

		public void RaiseDeleteProcessStarted(object value)
		{
			if (DeleteProcessStarted != null)
			{
				DeleteProcessStarted(value);
			}
		}

		public void RaiseDeleteProcessFinished(object value)
		{
			if (DeleteProcessFinished != null)
			{
				DeleteProcessFinished(value);
			}
		}

		public void RaiseDeleteProgressUpdated(object value)
		{
			if (DeleteProgressUpdated != null)
			{
				DeleteProgressUpdated(value);
			}
		}

		public BackupRunAnswers GetRunExpiredTaskAnswer(string taskName)
		{
			// The service is asking a question and expects an answer. With no handler assigned,
			// the default value of BackupRunAnswers is returned.
			var result = default(BackupRunAnswers);

			if (GetRunExpiredTaskAnswerHandler != null)
			{
				result = GetRunExpiredTaskAnswerHandler(taskName);
			}

			return result;
		}

		public OverwriteState GetOverwriteResourceState(string fileName, ResourceFileType resourceFileType)
		{
			var result = default(OverwriteState);
			// With no handler assigned, the default OverwriteState is returned instead of a
			// caller-chosen answer.
			if (GetOverwriteResourceStateHandler != null)
			{
				result = GetOverwriteResourceStateHandler(fileName, resourceFileType);
			}
			return result;
		}

		public bool IsShutdownNeeded()
		{
			// Returns false when no handler is assigned, so the service is told that no shutdown
			// is needed.
			var result = false;
			if (AskShutdownNeededHandler != null)
			{
				result = AskShutdownNeededHandler();
			}
			return result;
		}

		public bool IsShutdownChecked()
		{
			var result = false;
			// Likewise false when unanswered, which reports the shutdown option as not checked.
			if (IsShutdownCheckedHandler != null)
			{
				result = IsShutdownCheckedHandler();
			}
			return result;
		}

		public void KeyByEmailSentSubscribe(Action subscriber)
		{
			// GetInvocationList compares delegates by target object and method. Calling this twice
			// with the same instance method on the same object therefore leaves one entry, and
			// KeyByEmailSent fires it once. Subscribing with += directly bypasses this check.
			if (KeyByEmailSent == null || !KeyByEmailSent.GetInvocationList().Contains(subscriber))
			{
				KeyByEmailSent += subscriber;
			}
		}

		public void PasswordByEmailSentSubscribe(Action subscriber)
		{
			// Same duplicate guard as KeyByEmailSentSubscribe, applied to PasswordByEmailSent.
			if (PasswordByEmailSent == null || !PasswordByEmailSent.GetInvocationList().Contains(subscriber))
			{
				PasswordByEmailSent += subscriber;
			}
		}

		/// <summary>
		/// These field-like events are fired only through the Raise methods above, which read them
		/// directly. A subscriber that is never removed stays referenced by this object.
		/// </summary>
		public event Action<IAccountInfo> AccountInfoChanged;

		public event Action<IAppStatus> AppStatusChanged;

		public event Action RebootRequired;

		public event Action PasswordByEmailSent;

		public event Action KeyByEmailSent;

		public event Action LogQueueChanged;

		public event Action<ClientMessage> ClientMessageReceived;

		public event Action ReportAdded;

		public event Action<ServiceSettings> ServiceSettingsChanged;

		public event Action<Version> UpdateAvailable;

		public event Action<UpdateStatus, long, long> UpdateProcessChanged;

		public event Action<string> UpdateNotificationOccurred;

		public event Action UpdateErrorOccurred;

		public event Action TasksSaved;

		public event Action TasksLoaded;

		public event Action<AbstractSchedulePluginTask> TaskCounted;

		public event Action<string, long, long> TaskCounting;

		public event Action<Dictionary<string, object>> TestCompleteDataUpdated;

		public event Action<object> BackupProcessStarted;

		public event Action<object> BackupProcessFinished;

		public event Action<object> BackupProgressUpdated;

		public event Action<object> RestoreProcessStarted;

		public event Action<object> RestoreProcessFinished;

		public event Action<object> RestoreProgressUpdated;

		public event Action<object> DeleteProcessStarted;

		public event Action<object> DeleteProcessFinished;

		public event Action<object> DeleteProgressUpdated;

		/// <summary>
		/// Unlike the events, each question has a single answerer. Setting one of these properties
		/// replaces any earlier handler, and leaving it null makes the matching method return its
		/// default.
		/// </summary>
		public Func<string, BackupRunAnswers> GetRunExpiredTaskAnswerHandler { get; set; }

		public Func<string, ResourceFileType, OverwriteState> GetOverwriteResourceStateHandler { get; set; }

		public Func<bool> AskShutdownNeededHandler { get; set; }

		public Func<bool> IsShutdownCheckedHandler { get; set; }
	}
}
