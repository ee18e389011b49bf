using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        // valueA: the application server's host, valueB: its TCP port.
        public ServiceWrapper(string valueA, string valueB)
        {
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name.Substring(1));
            this.Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), address).CreateChannel();
        }
    }
}
