using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel to the app server at net.tcp://{valueA}/{valueB}, where valueA is the
    /// host and port and valueB the service's name.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
