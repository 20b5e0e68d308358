using System;
using System.Threading;
using System.Security.Permissions;
using GarneVio.Interfaces;
using GarneVio.Diagnostics.Interfaces;

namespace GarneVio.Common.Remoting
{
	/// <summary>
	/// Класс для удаленного объекта, реализующего интерфейсы <see cref="INotifier"/> и <see cref="ISubject"/>
	/// </summary>
	public class RemoteSubject : MarshalByRefObject, INotifier, ISubject
	{
		#region Fields

		/// <summary>
		/// Объект, реализующий механизм нотификации
		/// </summary>
		private readonly Subject subject;
		/// <summary>
		/// Имя родительского класса
		/// </summary>
		private string parentClassName = string.Empty;

		#endregion

		#region Constructors

		/// <summary>
		/// Создает экземпляр класса
		/// </summary>
		public RemoteSubject(string parentClass)
		{
			subject = new Subject(GetType().ToString());
			parentClassName = parentClass;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Регистрирует объект, который будет принимать уведомления
		/// </summary>
		/// <param name="observer">Объект, регистрирующийся для получения уведомлений</param>
		public void Attach(IObserver observer)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new string[] { "Subject: " + parentClassName, "Observer: " + observer.GetType() }, "Thread name: " + Thread.CurrentThread.Name);
			subject.Attach(observer);
		}

		/// <summary>
		/// Удаляет объект из списка принимающих уведомления
		/// </summary>
		/// <param name="observer">Объект, который хочет отменить регистрацию</param>
		public void Detach(IObserver observer)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new string[] { "Subject: " + parentClassName, "Observer: " + observer.GetType() }, "Thread name: " + Thread.CurrentThread.Name);
			subject.Detach(observer);
		}

		/// <summary>
		/// Уведомляет всех слушателей из списка
		/// </summary>
		/// <param name="mode">Режим нотификации (тип события)</param>
		/// <param name="data">Данные, переданные в нотификации</param>
		public void Notify(string mode, object data)
		{
			subject.Notify(mode, data);
		}

		#endregion
	}
}
