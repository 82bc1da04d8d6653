using System.ServiceModel;

namespace KactusDiscovery
{
    // Abre un canal net.tcp con sesion al contrato T del servidor de aplicaciones Kactus.
    public class ServiceWrapper<T>
    {
        // servidor: servidor de aplicaciones; puerto: su puerto TCP.
        public ServiceWrapper(string servidor, string puerto)
        {
            EndpointAddress direccion = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", servidor, puerto, typeof(T).Name));
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), direccion);
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
