/*
 * Settings for reaching an internal message bus: the host endpoint, a named key with its value,
 * and the bus name, all taken by the constructor in that order.
 */
namespace Navigator.SharedKernel.InternalMessaging
{
    public class InternalQueueConnection
    {
        public string HostEndpoint { get; set; }

        public string HostKeyName { get; set; }

        public string HostKeyValue { get; set; }

        public string BusName { get; set; }

        public InternalQueueConnection(string host, string keyName, string value, string bus)
        {
            HostEndpoint = host;
            HostKeyName = keyName;
            HostKeyValue = value;
            BusName = bus;
        }
    }
}
