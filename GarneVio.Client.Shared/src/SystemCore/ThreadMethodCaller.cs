/*
 * Holds a reflected method with its target and arguments and invokes it in CallMethod, turning an
 * exception from the call into an Error entry in the Windows event log instead of letting it
 * propagate.
 */
namespace GarneVio.Client.Shared.SystemCore
{
	using System;
	using System.Diagnostics;
	using System.Reflection;

	using GarneVio.Resources;

	/// <summary>
	/// Вспомогательный класс для вызова методов в потоке.
	/// </summary>
	internal class ThreadMethodCaller
	{
		#region Fields

		/// <summary>объект-вызыватель</summary>
		private readonly object caller;

		/// <summary>Метод вызова</summary>
		private readonly MethodInfo method;

		/// <summary>Аргументы метода вызова</summary>
		private readonly object[] args;

		#endregion

		#region Constructors

		/// <summary>Создает экземпляр класса</summary>
		/// <param name="caller">Объект-вызыватель</param>
		/// <param name="method">Информация о вызываемом методе</param>
		/// <param name="args">Аргументы метода</param>
		internal ThreadMethodCaller(object caller, MethodInfo method, object[] args)
		{
			Trace.Assert(method != null, "method must be set");
			if (!method.IsStatic)
			{
				// Static methods need no target; for an instance method a null caller is only
				// reported by the assert and is still stored, because Trace.Assert does not throw.
				Trace.Assert(!(caller == null), "caller must be set for non-static method");
			}

			this.args = args;
			this.caller = caller;
			this.method = method;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Вызвать указанный метод.
		/// </summary>
		internal void CallMethod()
		{
			try
			{
				// Exceptions thrown by the target method arrive wrapped in
				// TargetInvocationException, so the inner-exception part of the message carries
				// the method's own error.
				method.Invoke(caller, args);
			}
			catch (Exception e)
			{
				string argsValues = string.Empty;
				if (args != null && args.Length > 0)
				{
					foreach (object arg in args)
					{
						// Arguments are joined with commas and null is written as NULL: for args
						// {5, null} the text is "5,NULL" once the Substring below removes the
						// trailing comma.
						argsValues += (arg == null ? "NULL" : arg.ToString()) + ",";
					}
					argsValues = argsValues.Substring(0, argsValues.Length - 1);
				}
				string message = "Error occured when calling threaded method '" + method.Name + "(" + argsValues + ")':\r\n";
				message += e.Message + "\r\n";
				message += e.StackTrace;

				if (e.InnerException != null)
				{
					message += "\r\n\r\nInner exception:\r\n";
					message += e.InnerException.Message + "\r\n";
					message += e.InnerException.StackTrace;
				}

				// The log source is the reseller title, and a failure to write the entry is
				// swallowed.
				try { EventLog.WriteEntry(ResellerResources.Instance.Title, message, EventLogEntryType.Error); }
				catch { }
			}
		}

		#endregion
	}
}
