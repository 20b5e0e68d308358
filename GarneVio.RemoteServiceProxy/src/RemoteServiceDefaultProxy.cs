using System;
using System.ServiceModel;
using GarneVio.RemoteServices;


namespace GarneVio.RemoteServiceProxy
{
  /// <summary>
  /// The default proxy for the GarneVio RemoteService.
  /// </summary>
  public sealed class RemoteServiceDefaultProxy : IDisposable
  {
    /// <summary>
    /// The channel factory that created the remote service's channel.
    /// </summary>
    private DuplexChannelFactory<IRemoteServiceClient> factory;

    /// <summary>
    /// Initializes the proxy using the given service callbacks.
    /// </summary>
    /// <param name="callbacks">The service callbacks to use.</param>
    /// <exception cref="System.ArgumentNullException">Thrown when one of the parameters is null.</exception>
    public RemoteServiceDefaultProxy(RemoteServiceCallbacks callbacks)
    {
      if (callbacks == null)
      {
        throw new ArgumentNullException("callbacks");
      }

      this.Callbacks = callbacks;
      this.factory = new DuplexChannelFactory<IRemoteServiceClient>(callbacks, "*");
      this.RemoteService = this.factory.CreateChannel();
    }

    /// <summary>
    /// Gets an instance of IRemoteServiceClient for consumption.
    /// </summary>
    public IRemoteServiceClient RemoteService { get; private set; }

    /// <summary>
    /// Gets the service callbacks.
    /// </summary>
    public RemoteServiceCallbacks Callbacks { get; private set; }

    /// <summary>
    /// Disposes the instance, closing the remote service's channel.
    /// </summary>
    public void Dispose()
    {
      if (this.RemoteService.State != CommunicationState.Closed &&
        this.RemoteService.State != CommunicationState.Closing)
      {
        try
        {
          this.RemoteService.Close();
        }
        catch (Exception)
        {
          this.RemoteService.Abort();
        }
      }

      try
      {
        this.factory.Close();
      }
      catch (Exception)
      {
        this.factory.Abort();
      }
    }
  }
}
