namespace GarneVio.Client.Shared.Remoting
{
	using System;
	using System.Runtime.Remoting;
	using System.Runtime.Remoting.Channels;
	using System.Security.Permissions;

	using GarneVio.Interfaces;

	/// <summary>
	/// Фабрика для создания клиентских объектов <see cref="ISubject" />
	/// </summary>
	public class RemoteSubjectFactory
	{
		#region Methods

		/// <summary>
		/// Создает прокси-объект для удаленного Subject, используя URI, указанный в параметрах
		/// </summary>
		/// <param name="url">URI удаленного объекта</param>
		/// <returns>Прокси-объект, который указывает на удаленный Subject в работающей под управлением службы</returns>
		public static ISubject Create(string url)
		{
			object obj = Activator.GetObject(typeof(ISubject), url);

			if (obj == null)
			{
				throw new RemotingActivationException(url);
			}

			return obj as ISubject;
		}

		#endregion
	}
}
