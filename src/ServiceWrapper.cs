using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of contract T to the application server at net.tcp://host:port/. The
    /// contract is sessionful, so the binding is NetTcpBinding.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + host + ":" + port + "/"));
            KnownTypesOperationBehavior.Apply(factory.Endpoint);
            Channel = factory.CreateChannel();
        }

        /// <summary>
        /// The channel; it also implements IClientChannel.
        /// </summary>
        public T Channel { get; private set; }
    }
}
