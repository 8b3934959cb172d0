// STAND-IN: a plain replacement for the game's InSim host, which can't be had here. It serves one
// TCP client at a time on 127.0.0.1, answers the handshake, version requests and pings, and sends
// only what it is given. It models no race and makes up no state.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace LiveForSpeed.InSim.Garnelin.Stubs
{
    /// <summary>
    /// A stand-in for the game's InSim host, driven by its console or in-process by the tests.
    /// </summary>
    public class InSimHost
    {
        private readonly TcpListener listener;
        private readonly byte[] version;
        private readonly byte[] product;
        private readonly UInt16 inSimVersion;
        private readonly List<byte[]> received = new List<byte[]>();
        private Socket client;

        /// <summary>
        /// Raised for each packet read from the client.
        /// </summary>
        public event Action<byte[]> PacketReceived;

        /// <summary>
        /// The UDP port named by the client's last IS_ISI (0 for none).
        /// </summary>
        public int UdpPort { get; private set; }

        public InSimHost(int port, string version, string product, UInt16 inSimVersion)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.version = Field(version, 8);
            this.product = Field(product, 6);
            this.inSimVersion = inSimVersion;
        }

        /// <summary>
        /// Starts listening; clients are served one at a time on a background thread.
        /// </summary>
        public void Start()
        {
            listener.Start();
            Thread accept = new Thread(AcceptLoop);
            accept.IsBackground = true;
            accept.Start();
        }

        /// <summary>
        /// Sends the packet to the client over TCP as it is.
        /// </summary>
        public void Send(byte[] packet)
        {
            Socket c = client;
            // One packet at a time, since answers go out from the reading thread too.
            if (c != null) lock (listener) c.Send(packet);
        }

        /// <summary>
        /// Sends one datagram to 127.0.0.1 at the client's UDP port.
        /// </summary>
        public void SendUdp(byte[] datagram)
        {
            using (UdpClient udp = new UdpClient())
            {
                udp.Send(datagram, datagram.Length, new IPEndPoint(IPAddress.Loopback, UdpPort));
            }
        }

        /// <summary>
        /// Closes the client's connection; the host then accepts again.
        /// </summary>
        public void Drop()
        {
            Socket c = client;
            client = null;
            if (c != null) c.Close();
        }

        /// <summary>
        /// Waits up to the timeout for a received packet that matches, and returns it, or null.
        /// </summary>
        public byte[] WaitFor(Predicate<byte[]> match, int timeoutMs)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            lock (received)
            {
                while (true)
                {
                    byte[] found = received.Find(match);
                    if (found != null || !Monitor.Wait(received, Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds)))
                        return found;
                }
            }
        }

        /// <summary>
        /// The packet's type name, as IS_X, TINY_X or SMALL_X.
        /// </summary>
        public static string Name(byte[] packet)
        {
            if (packet[1] == (byte)Enums.ISP.TINY) return "TINY_" + (Enums.TINY)packet[3];
            if (packet[1] == (byte)Enums.ISP.SMALL) return "SMALL_" + (Enums.SMALL)packet[3];
            return "IS_" + (Enums.ISP)packet[1];
        }

        private void AcceptLoop()
        {
            while (true)
            {
                Socket c = listener.AcceptSocket();
                client = c;
                try
                {
                    byte[] packet;
                    while ((packet = Read(c)) != null) Handle(packet);
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
                if (client == c) Drop();
            }
        }

        private static byte[] Read(Socket c)
        {
            byte[] packet = new byte[1];
            if (c.Receive(packet) == 0 || packet[0] == 0) return null;
            Array.Resize(ref packet, packet[0]);
            for (int got = 1, n; got < packet.Length; got += n)
            {
                if ((n = c.Receive(packet, got, packet.Length - got, SocketFlags.None)) == 0) return null;
            }
            return packet;
        }

        private void Handle(byte[] packet)
        {
            lock (received)
            {
                received.Add(packet);
                Monitor.PulseAll(received);
            }
            if (PacketReceived != null) PacketReceived(packet);

            if (packet[1] == (byte)Enums.ISP.ISI && packet[2] != 0)
            {
                UdpPort = BitConverter.ToUInt16(packet, 4);
                SendVersion(packet[2]);
            }
            else if (packet[1] == (byte)Enums.ISP.TINY)
            {
                switch ((Enums.TINY)packet[3])
                {
                    case Enums.TINY.VER:
                        SendVersion(packet[2]);
                        break;
                    case Enums.TINY.PING:
                        Send(new byte[] { 4, (byte)Enums.ISP.TINY, packet[2], (byte)Enums.TINY.REPLY });
                        break;
                    case Enums.TINY.CLOSE:
                        Drop();
                        break;
                }
            }
        }

        private void SendVersion(byte reqI)
        {
            byte[] ver = new byte[20];
            ver[0] = 20;
            ver[1] = (byte)Enums.ISP.VER;
            ver[2] = reqI;
            version.CopyTo(ver, 4);
            product.CopyTo(ver, 12);
            BitConverter.GetBytes(inSimVersion).CopyTo(ver, 18);
            Send(ver);
        }

        private static byte[] Field(string text, int size)
        {
            byte[] field = new byte[size];
            System.Text.Encoding.ASCII.GetBytes(text, 0, Math.Min(text.Length, size), field, 0);
            return field;
        }
    }
}
