/*
 * Creates a transport-secured net.tcp channel for contract T, naming the endpoint after T without
 * its first letter: IKAcRestaWCF gives /KAcRestaWCF.
 */
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            EndpointAddress address = new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name.Substring(1));
            this.Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), address).CreateChannel();
        }
    }
}
