namespace GarneVio.Client.Shared.Remoting
{
	using System;
	using System.Runtime.Remoting;

	/// <summary>
	/// Исключение при неудачной активации удаленного объекта
	/// </summary>
	public class RemotingActivationException : ApplicationException
	{
		public RemotingActivationException(string url) : base("Failed to activate object by url: " + url)
		{
		}
	}
}
