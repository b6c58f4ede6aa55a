/*
 * Tests StreamProviderFactory end to end. One factory, built from TCP, UDP and simulated
 * constructors, hands out a provider for each kind. Each provider gets handlers through Listen
 * before it starts streaming, and the test then checks both the data events and the order of
 * connection events. For TCP, a loopback TcpListener on a system-chosen port plays the remote
 * peer. For UDP, the provider listens on a port taken from TestSupport.FreePort and the test sends
 * datagrams to it. A second test shows the factory returns null, rather than throwing, when no
 * constructor accepts the kind and config pair.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Melvetor.Squid.Hardware.Config;
using Melvetor.Squid.Hardware.Contract.Configs;
using Melvetor.Squid.Hardware.Contract.Factory;
using Melvetor.Squid.Hardware.Contract.Provider;
using Melvetor.Squid.Hardware.Factory;
using Melvetor.Squid.Hardware.Factory.Constructors;
using Xunit;

namespace Hardware.Tests
{
    public class StreamProviderTests
    {
        private class SimulatedConfig : ISimulatedStreamProviderConfig
        {
            public string Message { get; set; }
            public int MessageIntervalMs { get; set; }
        }

        private static StreamProviderFactory NewFactory()
        {
            // The constructors in this list decide which StreamProviderType values the factory can
            // serve. No serial constructor is registered, and the null test relies on that.
            return new StreamProviderFactory(new List<IStreamProviderConstructor>
            {
                new TcpStreamProviderConstructor(), new UdpStreamProviderConstructor(), new SimulatedStreamProviderConstructor()
            }, TestSupport.NewLog());
        }

        /// <summary>
        /// Handlers are attached before StartStreamingAsync so the first connection event is
        /// caught. Concurrent queues are needed because providers raise events on their own threads
        /// while the test thread polls Count and Contains.
        /// </summary>
        private static (ConcurrentQueue<string>, ConcurrentQueue<bool>) Listen(IDataStreamProvider provider)
        {
            var data = new ConcurrentQueue<string>();
            var connection = new ConcurrentQueue<bool>();
            provider.StreamDataReceivedEventHandler += (s, e) => data.Enqueue(e.Data);
            provider.StreamConnectionChangedEventHandler += (s, e) => connection.Enqueue(e.IsConnected);
            return (data, connection);
        }

        [Fact]
        public async Task TcpUdpAndSimulatedProviders_DeliverData()
        {
            var factory = NewFactory();

            var simulated = factory.GetStreamProvider(StreamProviderType.SimulatedStreamProvider, new SimulatedConfig { Message = "PING", MessageIntervalMs = 50 });
            var (simData, simConnection) = Listen(simulated);
            Assert.True(await simulated.StartStreamingAsync(false));
            // At one message every 50 ms, three messages arrive after about 150 ms, well inside
            // WaitFor's 5 second default.
            Assert.True(TestSupport.WaitFor(() => simData.Count >= 3));
            simulated.StopStreaming();
            // Exactly one true on start and one false on stop. Any extra connect or disconnect
            // event would fail this comparison.
            Assert.Equal(new[] { true, false }, simConnection);
            Assert.All(simData, m => Assert.Equal("PING", m));

            // Port 0 makes the operating system pick an unused port, which is read back from
            // LocalEndpoint before the provider is configured.
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            try
            {
                var port = ((IPEndPoint)server.LocalEndpoint).Port;
                var tcp = factory.GetStreamProvider(StreamProviderType.TcpStreamProvider, new TcpNetworkStreamProviderConfig("127.0.0.1", port));
                var (tcpData, tcpConnection) = Listen(tcp);
                // The accept is begun before the provider connects and awaited only afterwards, so
                // the test holds the server side of that same connection.
                var accept = server.AcceptTcpClientAsync();
                Assert.True(await tcp.StartStreamingAsync(false));
                using (var peer = await accept)
                {
                    var bytes = Encoding.ASCII.GetBytes("TAG,E2001");
                    await peer.GetStream().WriteAsync(bytes, 0, bytes.Length);
                    Assert.True(TestSupport.WaitFor(() => tcpData.Contains("TAG,E2001")));
                    Assert.True(tcp.IsStreaming);
                    // Only true is expected here, because StopStreaming has not yet run and
                    // nothing should have reported a disconnect.
                    Assert.Equal(new[] { true }, tcpConnection);
                    tcp.StopStreaming();
                    Assert.False(tcp.IsStreaming);
                }
            }
            finally
            {
                server.Stop();
            }

            // FreePort releases the port before returning, so the UDP provider can bind it.
            var udpPort = TestSupport.FreePort();
            var udp = factory.GetStreamProvider(StreamProviderType.UdpStreamProvider, new UdpNetworkStreamProviderConfig("127.0.0.1", udpPort, false));
            var (udpData, udpConnection) = Listen(udp);
            Assert.True(await udp.StartStreamingAsync(false));
            using (var sender = new UdpClient())
            {
                var bytes = Encoding.ASCII.GetBytes("GPS,1");
                // The datagram is sent again on every 20 ms poll. A datagram sent before the
                // provider is receiving is lost, and resending covers that gap.
                Assert.True(TestSupport.WaitFor(() =>
                {
                    sender.Send(bytes, bytes.Length, "127.0.0.1", udpPort);
                    return udpData.Contains("GPS,1");
                }));
                // Stopping ends the receive loop once its pending receive returns.
                udp.StopStreaming();
                Assert.False(udp.IsStreaming);
                // This extra datagram lets the pending receive return after the stop, so the loop
                // can exit and raise the disconnect event the next wait looks for.
                sender.Send(bytes, bytes.Length, "127.0.0.1", udpPort);
                Assert.True(TestSupport.WaitFor(() => udpConnection.Count == 2));
                Assert.Equal(new[] { true, false }, udpConnection);
            }
        }

        [Fact]
        public void Factory_ReturnsNull_ForUnregisteredKindOrMismatchedConfig()
        {
            var factory = NewFactory();
            // No serial constructor was registered, so this kind yields null.
            Assert.Null(factory.GetStreamProvider(StreamProviderType.SerialStreamProvider, new TcpNetworkStreamProviderConfig("127.0.0.1", 1)));
            // The TCP kind is registered, but a UDP config does not match it, so the result is
            // null.
            Assert.Null(factory.GetStreamProvider(StreamProviderType.TcpStreamProvider, new UdpNetworkStreamProviderConfig("127.0.0.1", 1, false)));
            // The kind cast from 99 is one that none of the three constructors handles.
            Assert.Null(factory.GetStreamProvider((StreamProviderType)99, new TcpNetworkStreamProviderConfig("127.0.0.1", 1)));
        }
    }
}
