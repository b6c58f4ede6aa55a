/*
 * Reports whether the internet is reachable by resolving a fixed public host name and pinging its
 * first address.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;

namespace Torrimex.Print.Web.Service
{
    public class NetworkManager : Torrimex.Print.PrinterApi.Client.INetworkManager
    {
        public bool Reconnect()
        {
            // Returns true only for a successful ping reply; an empty address list, a failed reply
            // or any exception, such as a DNS or ping failure, gives false.
            try
            {
                var pingHostname = "www.google.com.au";

                var addresses = Dns.GetHostAddresses(pingHostname);
                if (addresses == null || addresses.Length == 0)
                {
                    return false;
                }

                var networkPing = new Ping();

                var reply = networkPing.Send(addresses[0]);

                if (reply != null && reply.Status == IPStatus.Success)
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
