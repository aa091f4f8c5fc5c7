using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Abre el canal de sesión WCF hacia el servidor de aplicaciones, en
    /// net.tcp://servidor:puerto/NombreDelContrato.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string server, string port)
        {
            EndpointAddress address = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", server, port, typeof(T).Name));
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address);
            Channel = factory.CreateChannel();
            // La fábrica se libera cuando su canal se cierra o se aborta.
            ((ICommunicationObject)Channel).Closed += delegate { factory.Abort(); };
        }
    }
}
