using System.ServiceModel;
using GarneVio.RemoteServices;

namespace GarneVio.RemoteServiceProxy
{
	/// <summary>
	/// The remote service's contract together with its client channel.
	/// </summary>
	public interface IRemoteServiceClient : IRemoteService, IClientChannel
	{
	}
}
