namespace KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Connects to the service named by the second argument on the server given as host:port by
    /// the first, over net.tcp with the session that the contract requires.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string server, string service)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + server + "/" + service));
            this.Channel = factory.CreateChannel();
            // The factory serves this channel alone, so it is released with it.
            ((ICommunicationObject)this.Channel).Closed += (sender, e) => factory.Abort();
        }
    }
}
