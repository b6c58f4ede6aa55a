/*
 * Finds the IPv4 address of the interface the machine would use for outbound traffic, falling back
 * to loopback. It also reports whether any network interface is available.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Melvetor.Squid.Net.Server.Http
{
    public class NetworkHelper
    {
        public static String GetLocalIPAddress()
        {
#pragma warning disable S1481 // Unused local variables should be removed
            String localIP = "127.0.0.1";
            try
            {
                // Connecting a UDP socket sends no packets. It only makes the OS choose a route,
                // so LocalEndPoint shows the address of the outgoing interface.
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, 0))
                {
                    socket.Connect("8.8.8.8", 65530);
                    IPEndPoint endPoint = socket.LocalEndPoint as IPEndPoint;
                    localIP = endPoint.Address.ToString();
                }
            }
            catch (Exception)
            {
                try
                {
                    // This second attempt runs only when the first connect throws. It routes to
                    // loopback, so the address usually comes back as 127.0.0.1.
                    using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, 0))
                    {
                        socket.Connect("127.0.0.1", 80);
                        IPEndPoint endPoint = socket.LocalEndPoint as IPEndPoint;
                        localIP = endPoint.Address.ToString();
                    }
                }
                catch (Exception)
                {
                    // Can't get local IP, either have no network connection or something strange is going on with their network
                }
            }

            return localIP;
#pragma warning restore S1481 // Unused local variables should be removed
        }

        public static Boolean IsConnectedToNetwork()
        {
            return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
