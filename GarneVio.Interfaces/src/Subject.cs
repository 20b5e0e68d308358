using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using GarneVio.Diagnostics.Interfaces;
using System.Net.Sockets;
using System.Threading;

namespace GarneVio.Interfaces
{
	/// <summary>
	/// The Subject class takes base responsibility for managing the observer instances attached to it and for notifying
	/// them of any changes. 
	/// <para>To use the class, derive it and add any custom functionality required.</para>
	/// </summary>
	[Serializable]
	public class Subject : GarneVio.Interfaces.INotifier
	{
		private ArrayList observers = new ArrayList();
		private string parentClassName = string.Empty;
		#region Constructors
		/// <summary>
		/// The constructor, taking a string handle to the parent class instance, which allows the diagnostics logs to show that information.
		/// </summary>
		public Subject(string parentClass)
		{			
			this.parentClassName = parentClass;
		}
		#endregion

		#region ISubject implementation
		/// <summary>
		/// The Attach method attaches an observer to the observers collection. It checks to ensure that the
		/// observer isn't already attached to this subject before adding it.
		/// </summary>
		public void Attach(IObserver observer)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { "Subject: " + this.parentClassName, "Observer: " + observer.GetType() }, "Thread name: " + Thread.CurrentThread.Name);
			foreach (IObserver obj in this.observers)
			{
				if (obj.Equals(observer))
				{
					return;
				}
			}
			this.observers.Add(observer);
		}

		/// <summary>
		/// The Detach method removes the observer from the observer list.
		/// </summary>
		public void Detach(IObserver observer)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { "Subject: " + this.parentClassName, "Observer: " + observer.GetType() }, "Thread name: " + Thread.CurrentThread.Name);
			this.observers.Remove(observer);
		}

		/// <summary>
		/// The Notify method notifies all observers of changes to the subject.
		/// </summary>
		/// <param name="subject"> The subject that the notification is regarding.</param>
		/// <param name="mode"> An object indicating what operation has occurred.</param>
		/// <param name="data"> Any data being marshaled to the client at the same time as notification.</param>
		internal void Notify(ISubject subject, string mode, object data)
		{
			if (DiagnosticsService.Instance != null)
			{
				StackFrame sf = new StackFrame(2, true);
				MethodBase itemMethod = sf.GetMethod();
				Type parentClass = itemMethod.ReflectedType;
			}

			Trace.Assert(subject != null);
			int i = 0;
			// If an observer throws a non-socket exception during the Notify() call, the remaining observers are still
			// notified and the exception is rethrown afterwards.
			Exception rethrowException = null;
			while (i < this.observers.Count)
			{
				IObserver observer = this.observers[i++] as IObserver;
				if (observer == null)
				{
					continue;
				}
				else
				{
					int count = this.observers.Count;
					try
					{
						observer.Update(subject, mode, data);
					}
					catch (Exception ex)
					{
						DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.ErrorRedFlag, new object[0], "Error notifying observer: " + observer.GetType(), ex.Message, ex.StackTrace);
						if (ex is SocketException)
						{
							// Observers that fail with a SocketException are detached.
							this.observers.Remove(observer);
						}
						else
						{
							rethrowException = new Exception(ex.Message, ex);
						}
					}

					if (count > this.observers.Count)
					{
						i--;
					}
				}
			}

			if (rethrowException != null)
			{
				throw rethrowException;
			}
		}
		#endregion

		#region INotifier implementation
		public void Notify(string mode, object data)
		{
			this.Notify(this, mode, data);
		}
		#endregion
	}
}
