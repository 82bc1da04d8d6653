using System.ServiceModel;

namespace KactusDiscovery
{
    // Abre un canal net.tcp con sesion al contrato T del servidor de aplicaciones Kactus.
    public class ServiceWrapper<T>
    {
        // valueA: servidor de aplicaciones; valueB: su puerto TCP.
        public ServiceWrapper(string valueA, string valueB)
        {
            EndpointAddress direccion = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", valueA, valueB, typeof(T).Name));
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), direccion);
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
