/*
 * Drives a Connection against a local host session over loopback TCP and checks both the bytes it
 * writes and the events it raises. Each test gets its connection and host from Session, either
 * opened by the test with explicit arguments or already opened by Session.Open. It then waits on
 * TaskCompletionSource objects that the event handlers complete. The checks cover the handshake
 * layout, failure on a silent or absent listener, closing, keep-alive, warnings on unknown
 * packets, renewal after a drop and the traffic counters. Where a peer is needed outside Session,
 * a TcpListener on port 0 lets the system pick an unused port.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using LiveForSpeed.InSim.Garnelin;
using Xunit;

namespace LiveForSpeed.InSim.Garnelin.Tests
{
    /// <summary>
    /// Opening, closing, keeping alive, reconnecting and counting, through Connection and the host stand-in.
    /// </summary>
    public class ConnectionTests
    {
        [Fact]
        public void OpenSendsTheHandshakeAndRaisesTheHostVersion()
        {
            using (Session s = new Session())
            {
                Event.ServerVersion version = new Event.ServerVersion();
                s.Conn.onConnectionOpen += (c, e) => version = e;
                // ConnectionTest only probes the port; the version checks below still need the
                // full open.
                Assert.True(s.Conn.ConnectionTest("127.0.0.1", s.Port));

                // The assertions right after this call expect onConnectionOpen to have run before
                // ConnectionOpen returns. For these arguments the ISI must carry the given UDP
                // port, the prefix '@', the interval 500 and the flag word 28 (4 | 8 | 16).
                Assert.True(s.Conn.ConnectionOpen("127.0.0.1", s.Port, "secret", "garnelin", '@', true, true, true, false, 500, (UInt16)s.UdpPort));
                Assert.True(s.Conn.IsActive);
                Assert.Equal("0.6U", version.HostVersion);
                Assert.Equal("S3", version.ProductType);
                Assert.Equal(9, version.InSimVersion);

                // The ISI layout as read here is: size at byte 0 (44), request id at 2, UDP port
                // at 4, flag word at 6, prefix at 9, interval at 10, admin password in bytes 12 to
                // 27 and program name in bytes 28 to 43.
                byte[] isi = s.Received(Enums.ISP.ISI);
                Assert.Equal(44, isi[0]);
                Assert.Equal(s.UdpPort, BitConverter.ToUInt16(isi, 4));
                Assert.Equal(4 | 8 | 16, BitConverter.ToUInt16(isi, 6));
                Assert.Equal((byte)'@', isi[9]);
                Assert.Equal(500, BitConverter.ToUInt16(isi, 10));
                Assert.Equal("secret", Strings.GetString(Decoder.GetBytes(isi, 12, 16)));
                Assert.Equal("garnelin", Strings.GetString(Decoder.GetBytes(isi, 28, 16)));
                // The version event's Response must equal the request id the handshake carried,
                // which ties the answer to this request.
                Assert.Equal(isi[2], version.Response);
            }

            // A version that arrives in two segments still opens the connection.
            TcpListener split = new TcpListener(IPAddress.Loopback, 0);
            split.Start();
            Task.Run(() =>
            {
                using (Socket peer = split.AcceptSocket())
                {
                    // The header alone declares a 20-byte VER with request id 1. The other 16
                    // bytes follow 200 ms later, so the reader must wait for the rest of the
                    // declared size.
                    peer.Send(new byte[] { 20, (byte)Enums.ISP.VER, 1, 0 });
                    Thread.Sleep(200);
                    peer.Send(new byte[16]);
                    // Draining until Receive returns 0 keeps the peer socket open until the client
                    // closes its end, then lets the task finish.
                    while (peer.Receive(new byte[256]) > 0) { }
                }
            });
            Connection other = new Connection();
            // This is the six-argument form with an empty password; success here only needs the 20
            // bytes joined back together.
            Assert.True(other.ConnectionOpen("127.0.0.1", ((IPEndPoint)split.LocalEndpoint).Port, "", "tests", 0, false));
            // Closing the client ends the drain loop above before the listener stops.
            other.ConnectionClose();
            split.Stop();
        }

        [Fact]
        public void ShortOpenFormAsksForUdpOneHundredPortsUp()
        {
            using (Session s = new Session())
            {
                Assert.True(s.Conn.ConnectionOpen("127.0.0.1", s.Port, "", "garnelin", 250, true));
                byte[] isi = s.Received(Enums.ISP.ISI);
                // Without an explicit UDP port, the ISI asks for the TCP port plus 100; a session
                // on port 29999 would be asked to send UDP to 30099.
                Assert.Equal(s.Port + 100, BitConverter.ToUInt16(isi, 4));
                // The short form yields flag word 40 (8 | 32) and prefix '!', though neither was
                // passed.
                Assert.Equal(8 | 32, BitConverter.ToUInt16(isi, 6));
                Assert.Equal((byte)'!', isi[9]);
                Assert.Equal(250, BitConverter.ToUInt16(isi, 10));
            }
        }

        [Fact]
        public void OpenFailsWithoutAVersionOrAListener()
        {
            // The listener accepts at the socket level but never sends a version, so the open
            // cannot complete its handshake.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            Connection conn = new Connection();
            Assert.False(conn.ConnectionOpen("127.0.0.1", ((IPEndPoint)silent.LocalEndpoint).Port, "", "tests", 0, false));
            Assert.False(conn.IsActive);
            // The failed open closed its socket: the host reads the handshake, then the end of the stream.
            using (Socket peer = silent.AcceptSocket())
            {
                // A two-second receive timeout makes a socket left open throw, instead of blocking
                // the test.
                peer.ReceiveTimeout = 2000;
                int got = 0, n;
                while ((n = peer.Receive(new byte[256])) > 0) got += n;
                // 44 bytes is exactly one ISI, so nothing was written after the handshake before
                // the socket closed.
                Assert.Equal(44, got);
            }
            silent.Stop();

            // The port from FreePort is used as one with no listener; both the probe and the open
            // must report false rather than throw.
            int closed = Session.FreePort();
            Assert.False(conn.ConnectionTest("127.0.0.1", closed));
            Assert.False(conn.ConnectionOpen("127.0.0.1", closed, "", "tests", 0, false));
        }

        [Fact]
        public void CloseSendsTinyCloseOnce()
        {
            using (Session s = new Session().Open())
            {
                bool raised = false;
                s.Conn.onConnectionClose += c => raised = true;
                Assert.True(s.Conn.ConnectionClose());
                // The second argument narrows the match to the CLOSE subtype in byte 3.
                s.Received(Enums.ISP.TINY, (int)Enums.TINY.CLOSE);
                Assert.True(raised);
                Assert.False(s.Conn.IsActive);
                // A second close on an inactive connection returns false.
                Assert.False(s.Conn.ConnectionClose());
            }
        }

        [Fact]
        public void KeepAliveAnswersTinyNoneAndPingGetsItsReply()
        {
            using (Session s = new Session().Open())
            {
                TaskCompletionSource<bool> reply = new TaskCompletionSource<bool>();
                s.Conn.onPingReply += c => reply.TrySetResult(true);
                // A TINY with request id 0 and subtype NONE is the keep-alive probe, and the
                // connection must echo a TINY NONE.
                s.Host.Send(new byte[] { 4, (byte)Enums.ISP.TINY, 0, (byte)Enums.TINY.NONE });
                // Well before the sender's own keep-alive, which comes after 1000 cycles.
                Assert.NotNull(s.Host.WaitFor(p => p[1] == (byte)Enums.ISP.TINY && p[3] == (byte)Enums.TINY.NONE, 2000));

                s.Conn.GetPing();
                // GetPing sends a TINY PING with a non-zero request id in byte 2; the wait on
                // onPingReply passes only once a reply reaches the connection.
                Assert.NotEqual(0, s.Received(Enums.ISP.TINY, (int)Enums.TINY.PING)[2]);
                Session.Wait(reply);
            }
        }

        [Fact]
        public void UnknownPacketRaisesAWarning()
        {
            using (Session s = new Session().Open())
            {
                TaskCompletionSource<string> warning = new TaskCompletionSource<string>();
                s.Conn.onGarnelinMessage += (c, e) => { if (e.StartsWith("GARNELIN WARNING")) warning.TrySetResult(e); };
                // Type 200 is not a handled type. The warning must name the case and list all 8
                // bytes in decimal, separated by spaces.
                s.Host.Send(new byte[] { 8, 200, 0, 0, 1, 2, 3, 4 });
                string text = Session.Wait(warning);
                Assert.Contains("Unknown TCP ISP packet", text);
                Assert.Contains("8 200 0 0 1 2 3 4", text);
            }
        }

        [Fact]
        public void DroppedConnectionIsRenewedWhileTriesRemain()
        {
            using (Session s = new Session())
            {
                // ReconTries is set before Open, so the drop below finds one try left.
                s.Conn.ReconTries = 1;
                s.Open();
                TaskCompletionSource<TimeSpan> renewed = new TaskCompletionSource<TimeSpan>();
                s.Conn.onConnectionRenew += (c, t) => renewed.TrySetResult(t);
                // This handshake is kept so the wait below can tell the renewed one from it by
                // reference.
                byte[] first = s.Received(Enums.ISP.ISI);
                s.Host.Drop();

                Session.Wait(renewed);
                // p != first compares array references, so only a second ISI written after the
                // drop matches.
                Assert.NotNull(s.Host.WaitFor(p => p[1] == (byte)Enums.ISP.ISI && p != first, Session.Timeout));
                Assert.True(s.Conn.IsActive);
            }
        }

        [Fact]
        public void DroppedConnectionClosesWithoutTries()
        {
            using (Session s = new Session().Open())
            {
                TaskCompletionSource<bool> closed = new TaskCompletionSource<bool>();
                s.Conn.onConnectionClose += c => closed.TrySetResult(true);
                // ReconTries is not set in this test, so the drop ends in onConnectionClose rather
                // than a renewal.
                s.Host.Drop();
                Session.Wait(closed);
                Assert.False(s.Conn.IsActive);
            }
        }

        [Fact]
        public void CountsFollowThePacketsAndLibraryDataComesFromTheAssembly()
        {
            using (Session s = new Session().Open())
            {
                // Name, version and author are expected to come from the assembly's own
                // attributes.
                Assert.Equal("Garnelin", s.Conn.libName);
                Assert.Equal("1.0.0", s.Conn.libVers);
                Assert.Equal("Garnelin", s.Conn.libAuth);
                // A delay of 101 reads back as 5, while 0 reads back as 0, so the setter does not
                // keep every value as given.
                s.Conn.SendDelay = 101;
                Assert.Equal(5, s.Conn.SendDelay);
                s.Conn.SendDelay = 0;
                Assert.Equal(0, s.Conn.SendDelay);

                TaskCompletionSource<bool> time = new TaskCompletionSource<bool>();
                s.Conn.onRaceTime += (c, e) => time.TrySetResult(true);
                s.Conn.SendTyped("one");
                s.Conn.SendExtended("two");
                // A packet that arrives in two segments is still read as one.
                s.Host.Send(new byte[] { 8, (byte)Enums.ISP.SMALL, 0 });
                Thread.Sleep(200);
                s.Host.Send(new byte[] { (byte)Enums.SMALL.RTP, 1, 0, 0, 0 });
                Session.Wait(time);
                // Confirms that SendExtended went out as an MSX packet.
                s.Received(Enums.ISP.MSX);

                // Only the two text packets count, 68 + 100 = 168 bytes, and the single 8-byte
                // SMALL is the one packet read. The handshake and version exchanged during Open
                // are therefore not in these totals.
                Assert.Equal(68 + 100, s.Conn.BytesWritten);
                Assert.Equal(2, s.Conn.PacketsWritten);
                Assert.Equal(8, s.Conn.BytesReadTCP);
                Assert.Equal(1, s.Conn.PacketsRead);
                Assert.InRange(s.Conn.RunTime, TimeSpan.Zero, TimeSpan.FromMinutes(1));
            }
        }
    }
}
