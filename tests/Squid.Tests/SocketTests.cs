/*
 * Starts real TCP and UDP endpoints on the loopback interface and checks what each side sees. The
 * TCP tests pair the library server with its listening client: data delivery, connection-state
 * events, and reconnecting after the server is replaced on the same port. The server's line
 * splitting is checked against a raw socket, and UDP is checked with a request and reply. Events
 * arrive on other threads, so the tests collect them in concurrent queues or under a lock and poll
 * with WaitFor instead of asserting at once.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Melvetor.Squid.Net.Client.Tcp;
using Melvetor.Squid.Net.Client.Udp;
using Melvetor.Squid.Net.Server.Tcp;
using Xunit;
using static Squid.Tests.TestSupport;

namespace Squid.Tests
{
    public class SocketTests
    {
        [Fact]
        public void TcpListeningClientReceivesWhatTcpServerSendsToItsClients()
        {
            var port = FreeTcpPort();
            using (var server = new TcpServer(NewLog()))
            {
                var connected = 0;
                // Counting connect events lets the test wait until the server has accepted the
                // client before sending.
                server.OnTcpServerClientConnected += (s, e) => connected++;
                server.Start(port);

                var client = new TcpListeningClient("127.0.0.1", port);
                var received = new StringBuilder();
                var states = new ConcurrentQueue<bool>();
                client.OnDataReceived += (s, e) => { lock (received) received.Append(e.Message); };
                client.OnConnectionChanged += (s, e) => states.Enqueue(e.Isconnected);
                try
                {
                    // False is the start mode without reconnecting; the next test covers true.
                    Assert.True(client.Start(false));
                    Assert.True(WaitFor(() => connected == 1));
                    // The server raises the connect event just before it opens the client's streams.
                    System.Threading.Thread.Sleep(200);
                    server.SendToClients("READ 1");
                    server.SendToClients("READ 2");

                    // Each send reaches the client followed by a newline, and two sends may arrive
                    // in one event, so the test compares all the text received.
                    var expected = "READ 1" + System.Environment.NewLine + "READ 2" + System.Environment.NewLine;
                    Assert.True(WaitFor(() => { lock (received) return received.ToString() == expected; }));
                    // A steady connection raises exactly one state change, to connected.
                    Assert.Equal(new[] { true }, states.ToArray());
                }
                finally
                {
                    // Stop runs in finally so the client does not keep running after a failed
                    // assertion.
                    client.Stop();
                }
            }
        }

        [Fact]
        public void TcpListeningClientWithAutoReconnectComesBackWhenTheServerReturns()
        {
            var port = FreeTcpPort();
            // The server is not in a using block because it is replaced partway through; finally
            // disposes whichever one is current.
            var server = new TcpServer(NewLog());
            var accepted = 0;
            server.OnTcpServerClientConnected += (s, e) => accepted++;
            server.Start(port);
            var client = new TcpListeningClient("127.0.0.1", port);
            var states = new ConcurrentQueue<bool>();
            var received = new ConcurrentQueue<string>();
            client.OnConnectionChanged += (s, e) => states.Enqueue(e.Isconnected);
            // Trim drops the line ending so the message can be matched exactly.
            client.OnDataReceived += (s, e) => received.Enqueue(e.Message.Trim());
            try
            {
                Assert.True(client.Start(true));
                // A server disposed before it accepts the client leaves that connection open.
                Assert.True(WaitFor(() => accepted == 1));
                server.Dispose();
                // The client must report the loss before the replacement server is started.
                Assert.True(WaitFor(() => states.Contains(false)));

                server = new TcpServer(NewLog());
                var connected = 0;
                server.OnTcpServerClientConnected += (s, e) => connected++;
                // The same port is reused so the reconnecting client finds the new server.
                server.Start(port);
                Assert.True(WaitFor(() => connected == 1));
                System.Threading.Thread.Sleep(200);
                server.SendToClients("AGAIN");
                Assert.True(WaitFor(() => received.Contains("AGAIN")));
                // The client reports connected, then lost, then connected again, with nothing in
                // between.
                Assert.Equal(new[] { true, false, true }, states.ToArray());
            }
            finally
            {
                client.Stop();
                server.Dispose();
            }
        }

        [Fact]
        public void TcpServerClientRaisesLinesEndedByTheTerminator_AndDisconnectWhenPeerCloses()
        {
            var port = FreeTcpPort();
            using (var server = new TcpServer(new TcpServerClientConfig { LineTerminator = "\n" }, NewLog()))
            {
                var lines = new ConcurrentQueue<string>();
                var disconnected = 0;
                // A line handler is attached to each client as it connects, since the per-client
                // object only exists once a peer has been accepted.
                server.OnTcpServerClientConnected += (s, e) => e.TcpServerClient.OnLineRecieved += (c, l) => lines.Enqueue(l.ReceivedData);
                server.OnTcpServerClientDisconnected += (s, e) => disconnected++;
                server.Start(port);

                using (var peer = new TcpClient("127.0.0.1", port))
                {
                    // The second line is split across two writes: "ST" and "OP" must be joined
                    // into "STOP" at the terminator.
                    var bytes = Encoding.ASCII.GetBytes("START\nST");
                    peer.GetStream().Write(bytes, 0, bytes.Length);
                    bytes = Encoding.ASCII.GetBytes("OP\n");
                    peer.GetStream().Write(bytes, 0, bytes.Length);
                    Assert.True(WaitFor(() => lines.Count == 2));
                    Assert.Equal(new[] { "START", "STOP" }, lines.ToArray());
                }

                // Disposing the raw client closes the socket, which the server must report as one
                // disconnect.
                Assert.True(WaitFor(() => disconnected == 1));
            }
        }

        [Fact]
        public async Task UdpUserAndUdpListeningClientExchangeDatagramsOnLoopback()
        {
            var port = FreeTcpPort();
            var listener = new UdpListeningClient(new IPEndPoint(IPAddress.Loopback, port));
            var user = UdpUser.ConnectTo("127.0.0.1", port);
            try
            {
                user.Send("PING");
                var request = await listener.Receive();
                Assert.Equal("PING", request.Message);

                // Replying to the sender address taken from the request sends the datagram back to
                // the user's own socket.
                listener.Reply("PONG", request.Sender);
                Assert.Equal("PONG", (await user.Receive()).Message);
            }
            finally
            {
                listener.Stop();
            }

            // Once stopped, a receive gives null instead of throwing.
            Assert.Null(await listener.Receive());
        }
    }
}
