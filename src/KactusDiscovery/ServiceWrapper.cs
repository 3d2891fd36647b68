namespace KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Builds the session channel to the application server at net.tcp://servidor:puerto/. It opens
    /// nothing itself, keeps no settings and does not retry: KNmMagbe does the reconnecting.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string servidor, string puerto)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/"));
            this.Channel = factory.CreateChannel();
        }

        /// <summary>
        /// The channel, which implements IClientChannel as well as T.
        /// </summary>
        public T Channel { get; private set; }
    }
}
