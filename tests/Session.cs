using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using LiveForSpeed.InSim.Garnelin;
using LiveForSpeed.InSim.Garnelin.Stubs;
using Xunit;

namespace LiveForSpeed.InSim.Garnelin.Tests
{
    /// <summary>
    /// A Connection against the host stand-in on a free loopback port, closed at the end.
    /// </summary>
    sealed class Session : IDisposable
    {
        public const int Timeout = 10000;
        public readonly int Port = FreePort();
        public readonly int UdpPort = FreePort();
        public readonly InSimHost Host;
        public readonly Connection Conn = new Connection();

        public Session()
        {
            Host = new InSimHost(Port, "0.6U", "S3", 9);
            Host.Start();
        }

        /// <summary>
        /// Opens the connection with a UDP port, as a caller does.
        /// </summary>
        public Session Open()
        {
            Assert.True(Conn.ConnectionOpen("127.0.0.1", Port, "", "tests", '!', false, true, false, false, 0, (UInt16)UdpPort));
            return this;
        }

        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// The first packet of the type (and TINY or SMALL subtype) that the host received.
        /// </summary>
        public byte[] Received(Enums.ISP type, int subType = -1)
        {
            byte[] p = Host.WaitFor(r => r[1] == (byte)type && (subType < 0 || r[3] == subType), Timeout);
            Assert.True(p != null, "host received no " + type + " " + subType);
            return p;
        }

        public static T Wait<T>(TaskCompletionSource<T> raised)
        {
            Assert.True(raised.Task.Wait(Timeout), "event not raised");
            return raised.Task.Result;
        }

        public void Dispose()
        {
            if (Conn.IsActive) Conn.ConnectionClose();
            Host.Drop();
        }
    }
}
