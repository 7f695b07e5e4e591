using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a net.tcp channel of the contract T to the application server at the given host and
    /// port, on the address net.tcp://{host}:{port}/{name of T}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly ChannelFactory<T> factory;

        public ServiceWrapper(string host, string port)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), "net.tcp://" + host + ":" + port + "/" + typeof(T).Name);
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
