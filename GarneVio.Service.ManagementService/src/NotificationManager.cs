/*
 * Turns scheduler and backup service events into notification messages and sends them to
 * registered handlers. Event callbacks and other callers pass messages to PublishMessage, which
 * adds them to a concurrent queue and pulses a monitor on that queue. One background thread takes
 * messages off the queue in order and dispatches each one to a snapshot of the handler list in
 * parallel. Construction starts that thread and subscribes to both services. Dispose unsubscribes,
 * clears the active flag and pulses, so a waiting thread can re-check the flag and leave its loop.
 */
#region Using Directives

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Scheduler;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects;
using GarneVio.KnownObjects.Framework;
using GarneVio.Service.ManagementFramework.Notifications;
using GarneVio.Service.ManagementFramework.Notifications.Messages;
using GarneVio.Service.ManagementService.Internal;

#endregion

namespace GarneVio.Service.ManagementService
{
	#region Class

	public sealed class NotificationManager : Singleton<NotificationManager>, IDisposable
	{
		#region Constants

		/// <summary>
		/// Prefix of the worker thread name. A bracketed tick count is appended, so restarted
		/// threads get distinct names.
		/// </summary>
		private const string QueueThreadName = "NotificationManager Queue Thread ";

		#endregion

		#region Fields

		private readonly ConcurrentQueue<IMessage> messageQueue = new ConcurrentQueue<IMessage>();
		/// <summary>
		/// Cleared only by Dispose. The queue thread checks it before each dequeue or wait.
		/// </summary>
		private bool active = true;
		/// <summary>
		/// Guarded by locking on the list itself; dispatch works on copies of it.
		/// </summary>
		private IList<IMessageHandler> handlers = new List<IMessageHandler>();
		private Thread queueThread;

		#endregion

		#region Constructors And Finalizer

		private NotificationManager()
		{
			StartQueueThread();
			StartSchedulerServiceMonitoring();
			StartBackupServiceMonitoring();
		}

		#endregion

		#region Public Methods

		public void PublishMessage(IMessage message)
		{
			// Starts a new consumer if none was ever started or the previous one has ended.
			CheckQueueThread();
			messageQueue.Enqueue(message);
			DiagnosticsService.Instance.Log(DiagnosticLevel.Info, "Publishing message...");

			// Wakes the consumer if it is waiting. Monitor.Pulse requires holding the lock on the
			// queue.
			lock (messageQueue)
			{
				Monitor.Pulse(messageQueue);
			}
		}

		public void Dispose()
		{
			StopSchedulerServiceMonitoring();
			StopBackupServiceMonitoring();
			// Clearing the flag and then pulsing wakes a consumer that is blocked in Wait, so it
			// sees active as false and ends. A thread that is busy dispatching finishes its
			// current message first.
			active = false;
			lock (messageQueue)
			{
				Monitor.Pulse(messageQueue);
			}
		}

		public void RegisterMessageHandler(IMessageHandler handler)
		{
			DiagnosticsService.Instance.Log(DiagnosticLevel.Info, "Registering event handler: " + handler.GetType().FullName);
			lock (handlers)
			{
				// Registering the same handler twice has no effect.
				if (!handlers.Contains(handler))
				{
					handlers.Add(handler);
				}
			}
		}

		public void UnregisterHandler(IMessageHandler handler)
		{
			lock (handlers)
			{
				// Removing a handler that is not registered does nothing.
				handlers.Remove(handler);
			}
		}

		#endregion

		#region Private Methods

		private void DispatchMessage(IMessage message)
		{
			List<IMessageHandler> snapshot;
			lock (handlers)
			{
				// Copying under the lock lets handlers be added or removed while a dispatch runs,
				// without holding the lock across handler calls.
				snapshot = new List<IMessageHandler>(handlers);
			}

			// Handlers run concurrently and in no fixed order. ForEach returns only when all of
			// them have finished, so the next message waits for the slowest handler.
			Parallel.ForEach(
				snapshot, 
				handler =>
				{
					try
					{
						handler.HandleMessage(message);
					}
					catch (Exception ex)
					{
						// A failing handler is logged and affects neither the other handlers nor
						// the queue thread.
						DiagnosticsService.Instance.Log(DiagnosticLevel.Info, "Message handler failed: " + handler.GetType().FullName + ": " + ex);
					}
				});
		}

		private void CheckQueueThread()
		{
			if (queueThread == null || !queueThread.IsAlive)
			{
				StartQueueThread();
			}
		}

		private void StartQueueThread()
		{
			var startEvent = new ManualResetEvent(false);
			queueThread = new Thread(() =>
				{
					startEvent.Set();
					DiagnosticsService.Instance.Log(DiagnosticLevel.Info, "Message queue thread started.");
					while (active)
					{
						IMessage message;
						// Messages are dispatched one at a time, in the order they were enqueued.
						if (messageQueue.TryDequeue(out message))
						{
							DispatchMessage(message);
						}
						else
						{
							lock (messageQueue)
							{
								// IsEmpty is checked again under the lock that PublishMessage
								// takes before pulsing. A message enqueued after the failed
								// TryDequeue is therefore seen here, instead of the thread
								// sleeping through its pulse.
								if (messageQueue.IsEmpty)
								{
									// Wait releases the lock until a pulse from PublishMessage or
									// Dispose arrives, then the loop tests active again.
									Monitor.Wait(messageQueue);
								}
							}
						}
					}
				})
				      	{
							// A background thread does not keep the process alive at exit.
							IsBackground = true,
				      		Name = QueueThreadName + "[" + DateTime.Now.Ticks + "]"
				      	};
			queueThread.Start();

			// Returns only after the thread body has begun, so later CheckQueueThread calls find
			// the thread alive.
			startEvent.WaitOne();
		}

		private void StartSchedulerServiceMonitoring()
		{
			Singleton<SchedulerService>.Instance.TasksAddedOrUpdated += TasksAddedOrUpdated;
			Singleton<SchedulerService>.Instance.TasksDeleted += TasksDeleted;
		}

		private void StopSchedulerServiceMonitoring()
		{
			Singleton<SchedulerService>.Instance.TasksAddedOrUpdated -= TasksAddedOrUpdated;
			Singleton<SchedulerService>.Instance.TasksDeleted -= TasksDeleted;
		}

		private void TasksDeleted(object sender, TaskDeletedNotificationArgs notificationArgs)
		{
			PublishMessage(
				new TaskManagementMessage(EventCode.TaskRemoved, notificationArgs.TaskId, false));
		}

		private void TasksAddedOrUpdated(object sender, TaskAddedOrUpdatedNotificationArgs notificationArgs)
		{
			// IsNew chooses between the created and modified codes; the active flag of the task is
			// passed with either one.
			EventCode eventId = notificationArgs.IsNew ? EventCode.TaskCreated : EventCode.TaskModified;
			PublishMessage(new TaskManagementMessage(eventId, notificationArgs.TaskId, notificationArgs.IsActive));
		}

		#endregion

		// Backup Service notifications

		#region Private Methods

		private void StartBackupServiceMonitoring()
		{
            BackupService.Instance.BackupStarted += BackupStarted;
            BackupService.Instance.BackupFinished += BackupFinished;
            BackupService.Instance.RestoreStarted += RestoreStarted;
            BackupService.Instance.RestoreFinished += RestoreFinished;
            BackupService.Instance.ProgressUpdate += BackupServiceOnProgressUpdate;
            BackupService.Instance.DeleteStarted += DeleteStarted;
            BackupService.Instance.DeleteProgress += DeleteProgress;
            BackupService.Instance.DeleteFinished += DeleteFinished;
		}

		private void StopBackupServiceMonitoring()
		{
            BackupService.Instance.BackupStarted -= BackupStarted;
            BackupService.Instance.BackupFinished -= BackupFinished;
            BackupService.Instance.RestoreStarted -= RestoreStarted;
            BackupService.Instance.RestoreFinished -= RestoreFinished;
            BackupService.Instance.ProgressUpdate -= BackupServiceOnProgressUpdate;
            BackupService.Instance.DeleteStarted -= DeleteStarted;
            BackupService.Instance.DeleteProgress -= DeleteProgress;
            BackupService.Instance.DeleteFinished -= DeleteFinished;
		}

		private void BackupStarted(object sender, BackupService.BackupStartedNotificationArgs notificationArgs)
		{
			PublishMessage(new BackupProcessStartedMessage(notificationArgs.ProcessId, notificationArgs.TaskId));
		}

		private void BackupFinished(object sender, BackupService.BackupFinishedNotificationArgs notificationArgs)
		{
			// The backup engine status is converted with ToProcessStatus, the same mapping used
			// for restore and delete finishes.
			PublishMessage(
				new BackupProcessFinishedMessage(notificationArgs.ProcessId, notificationArgs.TaskId, notificationArgs.Status.ToProcessStatus()));
		}

		private void RestoreStarted(object sender, BackupService.RestoreStartedNotificationArgs notificationArgs)
		{
			PublishMessage(new RestoreProcessStartedMessage(notificationArgs.ProcessId));
		}

		private void RestoreFinished(object sender, BackupService.RestoreFinishedNotificationArgs notificationArgs)
		{
			PublishMessage(
				new RestoreProcessFinishedMessage(notificationArgs.ProcessId, notificationArgs.Status.ToProcessStatus()));
		}

		private void BackupServiceOnProgressUpdate(object sender, BackupService.ProgressUpdateNotificationArgs notificationArgs)
		{
			// Null arguments are ignored.
			if (notificationArgs != null)
			{
				IMessage message = null;
				// Only backup and restore progress produce a message. Any other process type
				// leaves message null, and nothing is published.
				switch (notificationArgs.Type)
				{
					case BackupService.ProcessType.Backup:
						message =
							new BackupProcessProgressMessage(
								notificationArgs.ProcessId,
								notificationArgs.TaskId,
								notificationArgs.CurrentFileProcessedBytes,
								notificationArgs.CurrentFileTotalBytes,
								notificationArgs.TotalProcessedFiles,
								notificationArgs.TotalProcessedBytes,
								notificationArgs.TotalBytes,
								notificationArgs.TotalFiles);
						break;
					case BackupService.ProcessType.Restore:
						// Restore progress reports TotalRestoreBytes as its byte total, where
						// backup progress uses TotalBytes.
						message = new RestoreProcessProgressMessage(
							notificationArgs.ProcessId,
							notificationArgs.CurrentFileProcessedBytes,
							notificationArgs.CurrentFileTotalBytes,
							notificationArgs.TotalProcessedFiles,
							notificationArgs.TotalProcessedBytes,
							notificationArgs.TotalRestoreBytes,
							notificationArgs.TotalFiles);
						break;
				}

				if (message != null)
				{
					PublishMessage(message);
				}
			}
		}

		private void DeleteStarted(object sender, BackupService.DeleteStartedNotificationArgs notificationArgs)
		{
			PublishMessage(new RemoveProcessStartedMessage(notificationArgs.ProcessId));
		}

		private void DeleteProgress(object sender, BackupService.DeleteProgressNotificationArgs notificationArgs)
		{
			PublishMessage(new RemoveProcessProgressMessage(
				notificationArgs.ProcessId,
				notificationArgs.Percent,
				notificationArgs.ProcessedFiles,
				notificationArgs.ProcessingFile,
				notificationArgs.ProcessingFolder
				));
		}

		private void DeleteFinished(object sender, BackupService.DeleteFinishedNotificationArgs notificationArgs)
		{
			PublishMessage(new RemoveProcessFinishedMessage(notificationArgs.ProcessId, notificationArgs.Status.ToProcessStatus()));
		}

		#endregion
	}

	#endregion
}
