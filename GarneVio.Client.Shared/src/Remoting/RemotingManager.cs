namespace GarneVio.Client.Shared.Remoting
{
	using System;
	using System.Collections;
	using System.Runtime.Remoting;
	using System.Runtime.Remoting.Channels;
	using System.Runtime.Remoting.Channels.Tcp;
	using System.Runtime.Serialization.Formatters;

	/// <summary>
	/// Класс-обертка над интерфейсами remoting. Представляет методы для регистрации серверов и клиентов remoting.
	/// </summary>
	public sealed class RemotingManager
	{
		#region Fields

		/// <summary>
		/// Флаг наличия зарегистрированного клиентского канала remoting
		/// </summary>
		private static bool clientChannelRegistered = false;

		/// <summary>Локальный хост для tcp ('tcp://localhost')</summary>
		public const string LocalTcpHost = "tcp://localhost";
		/// <summary>Локальный хост для http ('http://localhost')</summary>
		public const string LocalHttpHost = "http://localhost";

		#endregion

		#region Support Methods

		static private TcpChannel CreateTcpChannel(int port)
		{
			// set of standard providers for Remoting
			BinaryServerFormatterSinkProvider serverProvider;
			serverProvider = new BinaryServerFormatterSinkProvider();
			serverProvider.TypeFilterLevel = TypeFilterLevel.Full;

			// Create client and server channels with port
			IDictionary props = new Hashtable();
			props["port"] = port;

			// create channel
			TcpChannel channel = new TcpChannel(props, null, serverProvider);

			return channel;
		}

		#endregion

		#region Server Methods

		/// <summary>
		/// Серверный метод. Регистрирует класс remoting как серверный. Создает и регистрирует tcp-канал
		/// на указанном порту и указанный класс serverClass в качестве объекта-обработчика для сервера.
		/// </summary>
		/// <param name="serverName">Имя сервера remoting, под которым будет доступен класс serverClass</param>
		/// <param name="serverClass">Тип класса-объекта, обрабатывающего запросы remoting</param>
		/// <param name="port">Порт, на котором будет создан сервер remoting</param>
		/// <param name="singletone">Указывает, необходимо ли регистрировать класс как синглтон или как обычный объект</param>
		public static void RegisterClass(string serverName, Type serverClass, int port, bool singletone)
		{
			// регистрация канала для серверной стороны - канал серверный, порт прослушивания = port
			TcpChannel channel = CreateTcpChannel(port);
			ChannelServices.RegisterChannel(channel);

			// регистрация сервера удаленных объектов - регистрируем тип непосредственно
			WellKnownObjectMode mode = singletone ? WellKnownObjectMode.Singleton : WellKnownObjectMode.SingleCall;
			RemotingConfiguration.RegisterWellKnownServiceType(serverClass, serverName, mode);
		}

		/// <summary>
		/// Серверный метод. Регистрирует класс remoting как серверный. По-умолчанию, регистрируется как синглтон.
		/// Создает и регистрирует tcp-канал на указанном порту и указанный класс serverClass в качестве объекта-обработчика
		/// для сервера.
		/// </summary>
		/// <param name="serverName">Имя сервера remoting, под которым будет доступен класс serverClass</param>
		/// <param name="serverClass">Тип класса-объекта, обрабатывающего запросы remoting</param>
		/// <param name="port">Порт, на котором будет создан сервер remoting</param>
		public static void RegisterSingletonClass(string serverName, Type serverClass, int port)
		{
			RegisterClass(serverName, serverClass, port, true);
		}

		/// <summary>
		/// Сервер удаленного вызова
		/// </summary>
		/// <param name="serverName">Имя сервера</param>
		/// <param name="serverHost">Хост сервера</param>
		/// <param name="serverPort">Порт, который прослушивается сервером</param>
		public static string GetServerUri(string serverName, string serverHost, int serverPort)
		{
			UriBuilder builder = new UriBuilder(serverHost);
			builder.Port = serverPort;
			builder.Path = serverName;
			return builder.Uri.ToString();
		}

		#endregion

		#region Client Methods

		/// <summary>
		/// Регистрация клиентского канала дуплексной связи. Вызывается лишь однажды. Повторный вызов не имеет результата.
		/// </summary>
		private static void RegisterDuplexChannel()
		{
			if (!clientChannelRegistered)
			{
				TcpChannel channel = CreateTcpChannel(0);
				ChannelServices.RegisterChannel(channel);
				clientChannelRegistered = true;
			}
		}

		/// <summary>
		/// Клиентский метод. Клиентская регистрация класса. По указанному URI клиент remoting получает
		/// к серверному объекту доступ, и регистрирует его как объект обращения.
		/// </summary>
		/// <param name="serverUri">Полный URI объекта remoting, к которому требуется доступ</param>
		/// <param name="serverType">Тип класса объекта, к которому требуется доступ</param>
		public static void RegisterClientClass(string serverUri, Type serverType)
		{
			// необходимо зарегистрировать канал связи дуплексного типа в текущем приложении - делаем это только один раз
			RegisterDuplexChannel();

			RemotingConfiguration.RegisterWellKnownClientType(serverType, serverUri);
		}

		/// <summary>
		/// Клиентский метод. Клиентская регистрация класса. По указанному имени сервера, типу класса и порту remoting
		/// клиент remoting получает к серверному объекту доступ, и регистрирует его как объект обращения.
		/// </summary>
		/// <param name="serverName">Имя требуемого сервера remoting</param>
		/// <param name="serverType">Тип класса объекта, к которому требуется доступ</param>
		/// <param name="serverPort">Порт, на котором работает серверный объект</param>
		public static void RegisterClientClass(string serverName, Type serverType, int serverPort)
		{
			RegisterClientClass(serverName, serverType, LocalTcpHost, serverPort);
		}

		/// <summary>
		/// Клиентский метод. Клиентская регистрация класса. По указанному имени сервера, типу класса, хосту и порту remoting,
		/// клиент remoting получает к серверному объекту доступ, и регистрирует его как объект обращения.
		/// </summary>
		/// <param name="serverName">Имя требуемого сервера remoting</param>
		/// <param name="serverType">Тип класса объекта, к которому требуется доступ</param>
		/// <param name="serverHost">Хост сервера, на котором работает серверный объект</param>
		/// <param name="serverPort">Порт, на котором работает серверный объект</param>
		public static void RegisterClientClass(string serverName, Type serverType, string serverHost, int serverPort)
		{
			RegisterClientClass(GetServerUri(serverName, serverHost, serverPort), serverType);
		}

		/// <summary>
		/// Клиентский метод. Создает объект remoting-прокси для указанного URI серверного класса.
		/// </summary>
		/// <param name="serverUri">Полный URI объекта remoting, к которому требуется доступ</param>
		/// <param name="serverType">Тип класса объекта, к которому требуется доступ</param>
		/// <returns>Объект-прокси для удаленного доступа</returns>
		public static object CreateServerProxy(string serverUri, Type serverType)
		{
			return Activator.GetObject(serverType, serverUri);
		}

		/// <summary>
		/// Клиентский метод. 
		/// </summary>
		public static object CreateServerProxy(string serverName, Type serverType, int serverPort)
		{
			return CreateServerProxy(serverName, serverType, LocalTcpHost, serverPort);
		}

		public static object CreateServerProxy(string serverName, Type serverType, string serverHost, int serverPort)
		{
			return CreateServerProxy(GetServerUri(serverName, serverHost, serverPort), serverType);
		}

		#endregion
	}
}
