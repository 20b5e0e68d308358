namespace GarneVio.Client.Shared.Remoting
{
	using System;

	using GarneVio.Common.Remoting;
	using GarneVio.Diagnostics.Interfaces;
	using GarneVio.Interfaces;

	/// <summary>Класс для удаленного объекта с поддержкой интерфейса IObserver,
	/// а так же удаленного наблюдения</summary>
	public class RemoteObject : RemoteSubject, IObserver
	{
		public RemoteObject(ISubject subject, string className)
			: base(className)
		{
			subject.Attach(this);
		}

		#region IObserver Members

		void IObserver.Update(ISubject subject, string mode, object data)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { GetType().ToString(), mode }, string.Empty);
			Notify(mode, data);
		}

		#endregion
	}

	/// <summary>Базовый класс для наблюдателя, используемого в remoting-объектах</summary>
	public abstract class RemoteObserverBase : MarshalByRefObject, IObserver
	{
		#region IObserver Members

		/// <summary>Производит обновление. абстрактный метод</summary>
		/// <param name="subject">Источник событий</param>
		/// <param name="mode">Ключ события</param>
		/// <param name="data">Данные</param>
		protected abstract void DoUpdate(ISubject subject, string mode, object data);
		void IObserver.Update(ISubject subject, string mode, object data)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[] { GetType().ToString(), mode }, string.Empty);
			DoUpdate(subject, mode, data);
		}

		#endregion
	}

	/// <summary>Класс объекта для наблюдения</summary>
	public class RemoteObserver : RemoteObserverBase
	{
		private readonly INotifier notifier;

		/// <summary>Открытый конструктор пустой</summary>
		public RemoteObserver()
		{
			notifier = new Subject(GetType().ToString());
		}

		/// <summary>Конструктор c присоединением к источнику событий</summary>
		/// <param name="subject">Источник событий</param>
		public RemoteObserver(ISubject subject)
		{
			notifier = new Subject(GetType().ToString());
			subject.Attach(this);
		}

		public ISubject Subject { get { return notifier; } }

		protected override void DoUpdate(ISubject subject, string mode, object data)
		{
			notifier.Notify(mode, data);
		}
	}
}
