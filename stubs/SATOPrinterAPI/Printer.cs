// Stand-in for SATOPrinterAPI (the SATO printer SDK), which is not here: Printer with its nested
// InterfaceType, USBInfo and Status, Driver.PortInfo and Utils; only the members Torrimex Print
// calls. Network (TCP) printers work; other interfaces have no devices here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SATOPrinterAPI
{
    /// <summary>A SATO printer connection.</summary>
    public class Printer
    {
        /// <summary>How the printer is attached.</summary>
        public enum InterfaceType
        {
            NetworkTCPIP,
            USB,
            Serial,
            Parallel
        }

        /// <summary>One USB printer the SDK sees.</summary>
        public class USBInfo
        {
            public string PortID { get; set; }
        }

        /// <summary>A parsed status reply.</summary>
        public class Status
        {
            public string JobID { get; set; }
            public string Code { get; set; }
            public int Buffer { get; set; }
            public string JobName { get; set; }
            public string Raw { get; set; }
            public bool IsOnline { get; set; }
            public bool IsError { get; set; }
            public string Description { get; set; }
            public string State { get; set; }
        }

        private TcpClient _client;

        public InterfaceType? Interface { get; set; }

        public string USBPortID { get; set; }

        public string TCPIPAddress { get; set; }

        public string TCPIPPort { get; set; }

        /// <summary>Milliseconds to wait for a reply in Query.</summary>
        public int Timeout { get; set; } = 2000;

        /// <summary>USB printers attached; none here.</summary>
        public List<USBInfo> GetUSBList()
        {
            return new List<USBInfo>();
        }

        /// <summary>Sends data to the printer.</summary>
        public void Send(byte[] data)
        {
            var stream = GetStream();
            stream.Write(data, 0, data.Length);
            stream.Flush();
        }

        /// <summary>Sends a command and returns the reply (what arrives before the line goes quiet).</summary>
        public byte[] Query(byte[] data)
        {
            Send(data);
            var stream = GetStream();
            var reply = new MemoryStream();
            var buffer = new byte[4096];
            _client.ReceiveTimeout = Timeout;
            try
            {
                do
                {
                    var read = stream.Read(buffer, 0, buffer.Length);
                    if (read <= 0)
                        break;
                    reply.Write(buffer, 0, read);
                    _client.ReceiveTimeout = 100;
                }
                while (true);
            }
            catch (IOException) when (reply.Length > 0)
            {
            }
            finally
            {
                _client.ReceiveTimeout = 0;
            }
            return reply.ToArray();
        }

        /// <summary>Sends CAN, which makes the printer drop its buffered jobs.</summary>
        public void ClearBuffer()
        {
            Send(new byte[] { 0x18 });
        }

        public void Disconnect()
        {
            _client?.Dispose();
            _client = null;
        }

        private NetworkStream GetStream()
        {
            if (Interface != InterfaceType.NetworkTCPIP)
                throw new InvalidOperationException("No " + (Interface?.ToString() ?? "interface") + " printer is attached.");
            if (_client == null || !_client.Connected)
            {
                _client?.Dispose();
                _client = new TcpClient();
                _client.Connect(TCPIPAddress, int.Parse(TCPIPPort));
            }
            return _client.GetStream();
        }
    }

    /// <summary>Byte/string conversions (one byte per character).</summary>
    public static class Utils
    {
        public static byte[] StringToByteArray(string value)
        {
            return Encoding.GetEncoding("ISO-8859-1").GetBytes(value);
        }

        public static string ByteArrayToString(byte[] value)
        {
            return Encoding.GetEncoding("ISO-8859-1").GetString(value);
        }
    }
}

namespace SATOPrinterAPI.Driver
{
    /// <summary>Where a printer driver's port points.</summary>
    public class PortInfo
    {
        public string Name { get; set; }
        public string Port { get; set; }
        public string IPAddress { get; set; }
        public Printer.InterfaceType Interface { get; set; }
    }
}
