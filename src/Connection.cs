/*
 * Maintains one InSim session with a Live for Speed host over a TCP socket and an optional UDP
 * socket, turning queued request packets into socket writes and incoming packets into events.
 * ConnectionOpen performs a blocking handshake and, when the reply is 20 bytes long, starts three
 * threads: a TCP listener and an optional UDP listener that read whole packets and dispatch them
 * by their type byte, and a sender that drains the packet queue, sends periodic keep-alives and
 * runs TryReconnect. The public request methods only build a packet with Encoder and enqueue it,
 * so nothing they queue goes out until ConnectionOpen has started the sender thread. All threads
 * share isActive, which keeps their loops running, and isError, which any reader or writer sets on
 * failure and which makes the sender reconnect while the readers and PacketWrite stand idle.
 * ConnectionClose sends the close packet, clears isActive, then aborts and joins the listeners.
 */
namespace LiveForSpeed.InSim.Garnelin
{

  using System;
  using System.Collections;
  using System.IO;
  using System.Net;
  using System.Net.Sockets;
  using System.Reflection;
  using System.Threading;

  /// <summary>
  /// Garnelin InSim connection class
  /// </summary>
  public class Connection
  {

    /// <summary>
    /// TCP packet bytes read
    /// </summary>
    private long bytesReadTCP = 0;
    /// <summary>
    /// UDP packet bytes read
    /// </summary>
    private long bytesReadUDP = 0;
    /// <summary>
    /// TCP and UDP packet bytes written
    /// </summary>
    private long bytesWritten = 0;
    /// <summary>
    /// TCP packets read
    /// </summary>
    private long packetsRead = 0;
    /// <summary>
    /// TCP and UDP packets written
    /// </summary>
    private long packetsWritten = 0;
    /// <summary>
    /// Total bytes read
    /// </summary>
    public long BytesReadTCP { get { return bytesReadTCP; } }
    /// <summary>
    /// Total bytes read
    /// </summary>
    public long BytesReadUDP { get { return bytesReadUDP; } }
    /// <summary>
    /// Total bytes written
    /// </summary>
    public long BytesWritten { get { return bytesWritten; } }
    /// <summary>
    /// Total packets read
    /// </summary>
    public long PacketsRead { get { return packetsRead; } }
    /// <summary>
    /// Total packets written
    /// </summary>
    public long PacketsWritten { get { return packetsWritten; } }

    /// <summary>
    /// InSim connection start time
    /// </summary>
    private DateTime start;
    /// <summary>
    /// InSim connection state
    /// </summary>
    private bool isActive = false;
    /// <summary>
    /// Elapsed time since connection opened
    /// </summary>
    public TimeSpan RunTime { get { return DateTime.Now - start; } }
    /// <summary>
    /// InSim connection state
    /// </summary>
    public bool IsActive { get { return this.isActive; } }

    /// <summary>
    /// Delay between sent TCP packets (ms)
    /// </summary>
    private int sendDelay = 5;
    /// <summary>
    /// Delay between sent TCP packets in milliseconds
    /// </summary>
    public int SendDelay
    {
      get { return this.sendDelay; }
      // Values outside 0 to 100 are ignored without notice, so setting 150 keeps the previous
      // delay; PacketDequeue sleeps this long after every packet it sends, and 0 skips the sleep.
      set { if (value >= 0 && value <= 100) this.sendDelay = value; }
    }
    /// <summary>
    /// Number of reconnection attempts (on TCP connection error)
    /// </summary>
    private int reconTries = 0;
    /// <summary>
    /// Number of reconnection attempts (on TCP connection error)
    /// </summary>
    public int ReconTries
    {
      get { return this.reconTries; }
      // Values outside 0 to 10 are ignored without notice. With the default 0, TryReconnect closes
      // the connection on the first TCP or UDP error instead of reconnecting.
      set { if (value >= 0 && value <= 10) this.reconTries = value; }
    }

    /// <summary>
    /// TCP packet queue (dequeued and sent in own thread)
    /// </summary>
    private Queue packs = new Queue();
    /// <summary>
    /// TCP connection socket
    /// </summary>
    private Socket tcp;
    /// <summary>
    /// TCP connection endpoint
    /// </summary>
    private EndPoint tcpEnd;
    /// <summary>
    /// TCP connection packet reading thread
    /// </summary>
    private Thread listenTCP;
    /// <summary>
    /// UDP connection socket
    /// </summary>
    private Socket udp;
    /// <summary>
    /// UDP connection endpoint
    /// </summary>
    private EndPoint udpEnd;
    /// <summary>
    /// UDP connection packet reading thread
    /// </summary>
    private Thread listenUDP;

    /// <summary>
    /// TCP or UDP connection error state
    /// </summary>
    private bool isError = false;
    /// <summary>
    /// Number of failed consecutive connection attempts
    /// </summary>
    private int numErrors = 0;
    /// <summary>
    /// Number of thread loop cycles
    /// </summary>
    private int numCycles = 0;
    /// <summary>
    /// TCP packet sending and error check thread
    /// </summary>
    private Thread sendPacks;
    /// <summary>
    /// TCP connection host name
    /// </summary>
    private string connHost;
    /// <summary>
    /// TCP connection host port
    /// </summary>
    private int connTcpPort;
    /// <summary>
    /// UDP connection host port
    /// </summary>
    private UInt16 connUdpPort;
    /// <summary>
    /// Request flag for extended packets
    /// </summary>
    private UInt16 connFlags;
    /// <summary>
    /// Message prefix character
    /// </summary>
    private Byte connPrefix;
    /// <summary>
    /// Status update interval in milliseconds
    /// </summary>
    private UInt16 connInterval;
    /// <summary>
    /// Administrative password
    /// </summary>
    private Byte[] connPass;
    /// <summary>
    /// InSim connection name
    /// </summary>
    private Byte[] connName;
    /// <summary>
    /// Start time of the current reconnection
    /// </summary>
    private DateTime renew;


    /// <summary>
    /// Library name
    /// </summary>
    public readonly string libName;
    /// <summary>
    /// Library version
    /// </summary>
    public readonly string libVers;
    /// <summary>
    /// Library author
    /// </summary>
    public readonly string libAuth;
    /// <summary>
    /// Constructor sets library meta-data
    /// </summary>
    public Connection()
    {
      // Each lookup indexes the attribute array at [0], which throws when the assembly lacks that
      // attribute. The catch then leaves that field and any later readonly fields null. No handler
      // can have subscribed to onGarnelinMessage while the constructor runs, so the report raised
      // there reaches nobody.
      try
      {
        Assembly lib = Assembly.GetExecutingAssembly();
        libName = ((AssemblyTitleAttribute)lib.GetCustomAttributes(typeof(AssemblyTitleAttribute), false)[0]).Title;
        // ToString(3) keeps only the first three version components, for example 1.2.3 from
        // 1.2.3.4.
        libVers = lib.GetName().Version.ToString(3);
        libAuth = ((AssemblyCompanyAttribute)lib.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false)[0]).Company;
      }
      catch (Exception e) { OnGarnelinMessage(ErrorInfo(e)); }
    }


    /// <summary>
    /// Test host TCP connection accessibility
    /// </summary>
    /// <param name="hostName">LFS host address</param>
    /// <param name="hostPort">InSim TCP port</param>
    /// <returns></returns>
    public bool ConnectionTest(/* TCP */ string hostName, int hostPort)
    {
      // Own socket and endpoint, so an open connection and its host settings are left alone
      Socket test = null;
      try
      {
        // IPAddress.Parse accepts only an address literal, so a DNS host name throws here and the
        // method returns false. A failed connect or a refused port also lands in the catch.
        EndPoint testEnd = new IPEndPoint(IPAddress.Parse(hostName), hostPort);
        test = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        test.ReceiveTimeout = 2000;
        test.Blocking = true;

        test.Connect(testEnd);
        // The finally block still runs after this return, so the test socket is closed at once;
        // only reachability is checked and no InSim packet is exchanged.
        return true;
      }
      catch { return false; }
      finally { if (test != null) test.Close(); }
    }


    /// <summary>
    /// Open LFS InSim connection
    /// </summary>
    /// <param name="hostName">LFS host address</param>
    /// <param name="hostPort">InSim TCP port</param>
    /// <param name="adminPass">Administrative password</param>
    /// <param name="insimName">InSim connection name</param>
    /// <param name="updateInterval">Status message interval in milliseconds</param>
    /// <param name="saveTcp">Send extended packets via UDP</param>
    /// <returns>InSim connection was successfully opened</returns>
    public bool ConnectionOpen(/* TCP */ string hostName, int hostPort, string adminPass, string insimName, int updateInterval, bool saveTcp)
    {
      // Fills the remaining settings with fixed values: prefix '!', not local, keep colours, no
      // node/lap, multi-car. With saveTcp the UDP port is the TCP port plus 100, or minus 100 when
      // adding would pass 65535: 29999 gives 30099, and 65500 gives 65400. Without saveTcp the UDP
      // port is 0, so no UDP socket is opened.
      return ConnectionOpen(hostName, hostPort,
        adminPass, insimName,
        '!', false, true, false, true,
        (UInt16)updateInterval, saveTcp ? (UInt16)(hostPort > 65535 - 100 ? hostPort - 100 : hostPort + 100) : (UInt16)0);
    }
    /// <summary>
    /// Open LFS InSim connection
    /// </summary>
    /// <param name="hostName">LFS host address</param>
    /// <param name="hostPort">InSim TCP port</param>
    /// <param name="adminPass">Administrative password</param>
    /// <param name="insimName">InSim connection name</param>
    /// <param name="prefixChar">Message prefix character</param>
    /// <param name="hostLocal">LFS host is on local machine (IS_TINY/TINY_TINY divert)</param>
    /// <param name="keepColours">Do not remove colour codes from incoming messages</param>
    /// <param name="sendNodeLap">Request periodic NLP/MCI packets</param>
    /// <param name="sendMultiCar">Request MCI rather than NLP packets</param>
    /// <param name="updateInterval">Status message interval in milliseconds</param>
    /// <param name="udpPort">InSim UDP port</param>
    /// <returns>InSim connection was successfully opened</returns>
    public bool ConnectionOpen(/* TCP */ string hostName, int hostPort, string adminPass, string insimName, char prefixChar, bool hostLocal, bool keepColours, bool sendNodeLap, bool sendMultiCar,
      /* UDP */ UInt16 updateInterval, UInt16 udpPort)
    {
      // A second open while a session is running returns false and leaves the running session
      // untouched.
      if (isActive) return false;

      // With attempts at 1 the loop body runs once, so the retry branch in the catch is not
      // reached and any failure reports the final error straight away.
      int attempts = 1;

      // Resets the reconnect counter so a new session gets the full ReconTries budget.
      numErrors = 0;
      Console.Write("Opening connection : ");
      OnGarnelinMessage("Opening connection to " + hostName + ":" + hostPort);

      for (int a = 0; a < attempts; a++)
      {
        try
        {
          // Host, port and the handshake values stored below are kept in fields because
          // TryReconnect rebuilds the sockets and repeats the same IS_ISI from them.
          this.connHost = hostName;
          this.connTcpPort = hostPort;
          tcpEnd = new IPEndPoint(IPAddress.Parse(connHost), connTcpPort);
          tcp = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
          // The 2000 ms receive timeout makes the handshake Receive fail instead of hanging, and
          // later lets ListenTCP wake up regularly to re-check isActive.
          tcp.ReceiveTimeout = 2000;
          tcp.Blocking = true;

          tcp.Connect(tcpEnd);

          // A UDP port of 0 means no UDP socket and no UDP listener, and the same 0 is sent in
          // IS_ISI.
          this.connUdpPort = udpPort;
          if (udpPort > 0)
          {
            // Binds to the port on every local interface; if the port is already taken, Bind
            // throws a SocketException, which the catch reports as TCP ERROR.
            udpEnd = new IPEndPoint(IPAddress.Any, connUdpPort);
            udp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            udp.ReceiveTimeout = 2000;
            udp.Blocking = true;

            udp.Bind(udpEnd);
          }

          // Each requested option adds its HOST_INIT bit, and options left off add 0, so the
          // result is the bitwise OR of only the chosen flags.
          connFlags = (UInt16)((hostLocal ? Enums.HOST_INIT.IS_LOCAL_GUEST : 0)
            | (keepColours ? Enums.HOST_INIT.KEEP_COLOURS : 0)
            | (sendNodeLap ? Enums.HOST_INIT.SEND_NODELAP : 0)
            | (sendMultiCar ? Enums.HOST_INIT.SEND_MULTICAR : 0));
          connPrefix = (Byte)prefixChar;
          connInterval = updateInterval;
          connPass = Strings.GetBytes(adminPass);
          connName = Strings.GetBytes(insimName);

          Byte[] pack = Encoder.IS_ISI(connUdpPort, connFlags, connPrefix, connInterval, connPass, connName);
          tcp.Send(pack);

          Byte[] recv = new Byte[256];
          // The first byte of the reply holds its total length, which the loop below uses to keep
          // reading until that many bytes are in hand. A Receive that returns 0 ends the loop
          // early.
          int size = tcp.Receive(recv);
          // The answer may arrive in several segments too: read on until it is whole
          for (int part = size; part > 0 && size < recv[0]; size += part)
            part = tcp.Receive(recv, size, recv[0] - size, SocketFlags.None);
          // Only a reply of exactly 20 bytes counts as success; any other length takes the else
          // branch and is reported as a password error.
          if (size == 20)
          {
            // Trims the 256-byte buffer so Event.ServerVersion gets an array exactly as long as
            // the reply.
            Array.Resize(ref recv, size);

            // isActive must be true before the threads start, because each thread loop runs only
            // while it is set and would exit at once otherwise.
            this.isActive = true;
            this.isError = false;


            // The listener threads stay blocked in Receive most of the time, which is why
            // ConnectionClose has to abort them instead of waiting for them to notice isActive.
            listenTCP = new Thread(new ThreadStart(this.ListenTCP));
            listenTCP.Priority = ThreadPriority.AboveNormal;
            listenTCP.Name = "Garnelin - " + hostName + ":" + hostPort + " - TCP Listener";
            listenTCP.Start();
            if (udpPort > 0)
            {
              listenUDP = new Thread(new ThreadStart(this.ListenUDP));
              listenUDP.Priority = ThreadPriority.AboveNormal;
              listenUDP.Name = "Garnelin - " + hostName + ":" + udpPort + " - UDP Listener";
              listenUDP.Start();
            }
            // The sender thread is the only consumer of the packet queue and also the only caller
            // of TryReconnect, so reconnects never overlap with queued writes.
            sendPacks = new Thread(new ThreadStart(this.PacketDequeue));
            sendPacks.Priority = ThreadPriority.AboveNormal;
            sendPacks.Name = "Garnelin - " + hostName + ":" + hostPort + " - TCP Sender";
            sendPacks.Start();

            OnGarnelinMessage("Connection opened...");
            Console.WriteLine("CONN OK");
            // RunTime counts from here; before the first successful open, start holds DateTime's
            // default value.
            this.start = DateTime.Now;
            // Raised on the caller's thread after the listeners have started, so listener events
            // may fire before or during this handler.
            OnConnectionOpen(new Event.ServerVersion(recv));
            return true;
          }
          else
          {
            // Waits a second before throwing so the host is not flooded with handshakes; the
            // WebException only selects the PASSWORD ERROR label below.
            Thread.Sleep(1000);
            throw new WebException();
          }
        }
        catch (Exception e)
        {
          // Release the sockets, so that the UDP port is free for the next attempt
          if (tcp != null) tcp.Close();
          // Both sockets are closed on every failure so the UDP port can be bound again by the
          // next attempt or the next ConnectionOpen call.
          if (udp != null) udp.Close();
          // Retry connection
          if (a < attempts - 1)
          {
            OnGarnelinMessage("Retrying connection...");
            Console.Write(". ");
            Thread.Sleep(1000);
          }
          else
          {
            // No further attempts
            OnGarnelinMessage("Connection failed...");
            OnGarnelinMessage(ErrorInfo(e));
            // The exception type chooses the console label: socket failures (connect, bind, send,
            // receive) print TCP ERROR, a wrong reply length prints PASSWORD ERROR, and anything
            // else (such as a parse failure) prints GENERAL ERROR.
            if (e is SocketException) Console.WriteLine("TCP ERROR");
            else if (e is WebException) Console.WriteLine("PASSWORD ERROR");
            else Console.WriteLine("GENERAL ERROR");
          }
        }
      }
      // Reached only when every attempt failed; isActive stays false and no threads were started.
      return false;
    }

    /// <summary>
    /// Close LFS InSim connection
    /// </summary>
    /// <returns>InSim connection was successfully closed</returns>
    public bool ConnectionClose()
    {
      // Closing an inactive connection does nothing and returns false, so a repeated call is
      // harmless.
      if (!isActive) return false;

      try
      {
        // Closing connection
        OnGarnelinMessage("Closing connection...");
        // Sent straight to the socket, not through the queue, and before isActive is cleared,
        // because PacketWrite drops packets while inactive. Packets still in the queue are not
        // sent.
        PacketWrite(Encoder.TINY_CLOSE());
        isActive = false;
        // The two-second pause gives the sender and listener loops time to see isActive false and
        // leave their loops.
        Thread.Sleep(2000);

        // Closing blocking socket listener threads and shutdown sockets
        if (this.listenUDP != null)
        {
          // Listeners blocked in Receive do not see isActive change, so they are aborted and then
          // joined so their sockets are not closed under a running read. UDP is shut down before
          // TCP.
          listenUDP.Abort();
          listenUDP.Join();
        }
        if (this.udp != null)
        {
          udp.Close();
        }
        if (this.listenTCP != null)
        {
          listenTCP.Abort();
          listenTCP.Join();
        }
        if (this.tcp != null)
        {
          tcp.Close();
        }
      }
      finally
      {
        // The fields are cleared even if a step above threw; the sender thread and the packet
        // queue are left as they are.
        this.listenUDP = null;
        this.listenTCP = null;
        this.udp = null;
        this.tcp = null;
        // OnConnectionClose fires on every path. If a step above threw, the exception reaches the
        // caller after this block and the two messages below are skipped.
        OnConnectionClose();
      }
      Console.WriteLine("Closing connection : DONE");
      OnGarnelinMessage("Closed connection...");
      return true;
    }


    /// <summary>
    /// Attempt to reconnect on connection error
    /// </summary>
    private void TryReconnect()
    {
      try
      {
        // renew is set only at the first failure of a run, so OnConnectionRenew reports the time
        // since the first error, including every failed attempt.
        if (numErrors == 0) renew = DateTime.Now;

        // With ReconTries 2, the first call makes attempt 1. A failure throws into the silent
        // catch, isError stays set, and the next sender cycle calls again for attempt 2. On the
        // third call 2 < 2 is false, so ConnectionClose runs. Any success resets the count to 0.
        if (numErrors++ < reconTries)
        {
          Thread.Sleep(1000);
          Console.WriteLine("Reconnect attempt : " + numErrors);
          OnGarnelinMessage("Reconnect attempt : " + numErrors);
          // Purge packet queue
          lock (this.packs)
          {
            // The queue is purged and held locked during the rebuild, so PacketEnqueue callers
            // wait and nothing is sent on a half-built socket. Purged packets were already counted
            // in BytesWritten and PacketsWritten.
            packs.Clear();

            tcpEnd = new IPEndPoint(IPAddress.Parse(connHost), connTcpPort);
            tcp.Close();
            tcp = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Reconnected sockets use a 1000 ms receive timeout, half the value ConnectionOpen
            // uses.
            tcp.ReceiveTimeout = 1000;
            tcp.Blocking = true;
            tcp.Connect(tcpEnd);

            if (connUdpPort > 0)
            {
              udpEnd = new IPEndPoint(IPAddress.Any, connUdpPort);
              // Assumes the udp socket created by ConnectionOpen exists, since connUdpPort > 0
              // only when it was bound there.
              udp.Close();
              udp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
              udp.ReceiveTimeout = 1000;
              udp.Blocking = true;
              udp.Bind(udpEnd);
            }

            // The handshake reply is not read here. ListenTCP picks it up once isError is cleared
            // and dispatches it as a VER packet, so it arrives through onServerVersion, not
            // onConnectionOpen.
            tcp.Send(Encoder.IS_ISI(connUdpPort, connFlags, connPrefix, connInterval, connPass, connName));
          }
          Console.WriteLine("Reconnect succeeded...");
          OnGarnelinMessage("Reconnect succeeded...");
          numErrors = 0;

          OnConnectionRenew(DateTime.Now - renew);

          // isError is cleared last, so the listeners and PacketWrite resume only after both new
          // sockets are in place.
          isError = false;
        }
        else this.ConnectionClose();
      }
      catch { /* close silently */ }
    }


    /// <summary>
    /// Enqueue packet for sending via TCP
    /// </summary>
    /// <param name="pack">InSim packet</param>
    /// <returns>Request ID (ReqI) of the packet</returns>
    private byte PacketEnqueue(Byte[] pack)
    {
      // The lock is shared with PacketDequeue and TryReconnect, so enqueueing waits while a
      // reconnect rebuilds the sockets.
      lock (packs)
      {
        packs.Enqueue(pack);
        // The statistics count packets when they are queued, not when they are sent, so dropped or
        // purged packets are included, while the close and reconnect handshake packets written
        // directly are not.
        bytesWritten += pack.Length;
        packetsWritten++;
      }
      // Byte 2 of the encoded packet is returned to the caller as its request ID.
      return pack[2];
    }
    /// <summary>
    /// Deequeue packet for sending via TCP
    /// </summary>
    private void PacketDequeue()
    {
      try
      {
        // Any exception escaping the loop is reported and ends the thread, and with it all
        // sending, keep-alives and reconnects for this connection.
        OnGarnelinMessage("Starting thread : " + Thread.CurrentThread.Name);
        while (isActive)
        {
          // Send alive
          if (++numCycles >= 1000 && !isError)
          {
            // An idle cycle sleeps at least 5 ms, so 1000 idle cycles put a keep-alive on the
            // queue about every five seconds or more. When packets are flowing, the interval
            // depends on sendDelay. No keep-alives are queued while an error is pending.
            numCycles = 0;
            this.KeepAlive();
          }

          // Reconnects are retried once per cycle for as long as isError stays set and ReconTries
          // allows. Sending waits until then.
          if (isError) this.TryReconnect();
          else if (packs.Count > 0)
          {
            Byte[] pack;
            lock (packs)
            {
              // Only the dequeue is locked; the socket write happens outside the lock so enqueuers
              // are not held up by a slow send.
              pack = (byte[])packs.Dequeue();
            }
            PacketWrite(pack);
            // The pause throttles consecutive TCP writes to at most one per sendDelay
            // milliseconds.
            if (this.sendDelay > 0) Thread.Sleep(this.sendDelay);
          }
          else Thread.Sleep(5);
        }
      }
      catch (Exception e) { OnGarnelinMessage(ErrorInfo(e)); }
      // Reached both when isActive is cleared and after an exception.
      OnGarnelinMessage("Stopping thread : " + Thread.CurrentThread.Name);
    }
    /// <summary>
    /// Write packet data to TCP socket
    /// </summary>
    /// <param name="pack">Packet</param>
    private void PacketWrite(Byte[] pack)
    {
      // While inactive or in error the packet is dropped without notice, not requeued.
      if (!isActive || isError) return;
      try
      {
        tcp.Send(pack);
      }
      catch (Exception e)
      {
        Console.WriteLine("Packet write error...");
        OnGarnelinMessage("Packet write error...");
        OnGarnelinMessage(ErrorInfo(e));
        OnGarnelinMessage(PacketInfo("", pack, false));
        // Setting isError hands recovery to the sender thread's next cycle, which calls
        // TryReconnect.
        isError = true;
      }
    }
    /// <summary>
    /// Read packet data from TCP socket
    /// </summary>
    /// <returns></returns>
    private Byte[] PacketReadTCP()
    {
      // The 100 ms sleep stops the listener loop from spinning while there is nothing to read.
      if (!isActive || isError)
      {
        Thread.Sleep(100);
        return new Byte[0];
      }
      try
      {
        Byte[] pack = new Byte[256];
        // Reads only the first byte, which holds the packet's total length.
        tcp.Receive(pack, 1, SocketFlags.None);
        // A fresh array is all zeros, so a length byte of 0 also covers a stream that closed and
        // returned no bytes; either way the connection is flagged for reconnect.
        if (pack[0] == 0) { isError = true; return new byte[0]; }
        // Reads the remaining length-minus-one bytes into the buffer starting at offset 1, after
        // the length byte.
        int size = tcp.Receive(pack, 1, pack[0] - 1, SocketFlags.None);
        // A packet may arrive in several segments: read on until it is whole or the stream ends
        for (int part = size; part > 0 && size < pack[0] - 1; size += part)
          part = tcp.Receive(pack, 1 + size, pack[0] - 1 - size, SocketFlags.None);
        // For a length byte of 8, the loop reads 7 further bytes and the buffer is trimmed to 8.
        // If the stream ends early, the array is shorter than its length byte.
        Array.Resize(ref pack, size + 1);

        bytesReadTCP += pack.Length;
        packetsRead++;
        return pack;
      }
      catch (Exception e)
      {
        if (e is SocketException)
        {
          SocketException s = e as SocketException;
          // A receive timeout is normal when the host is quiet: an empty array is returned without
          // flagging an error, so the listener simply loops and re-checks isActive.
          if (s.ErrorCode == (int)SocketError.TimedOut || s.ErrorCode == (int)SocketError.WouldBlock)
          {
            // Operation timed out or would block
            tcp.Blocking = true;
            return new byte[0];
          }
        }
        Console.WriteLine("Packet read error...");
        OnGarnelinMessage("TCP packet read error...");
        OnGarnelinMessage(ErrorInfo(e));
        // Any other read failure flags the connection, which pauses both readers and makes the
        // sender reconnect.
        isError = true;
        return new byte[0];
      }
    }
    /// <summary>
    /// Read packet data from UDP socket
    /// </summary>
    /// <returns></returns>
    private Byte[] PacketReadUDP()
    {
      if (!isActive || isError)
      {
        Thread.Sleep(100);
        return new Byte[0];
      }
      try
      {
        Byte[] pack = new Byte[256];
        // Each Receive takes a single datagram, read into a 256-byte buffer that is then trimmed
        // to the received size.
        int size = udp.Receive(pack);
        Array.Resize(ref pack, size);

        bytesReadUDP += pack.Length;
        packetsRead++;
        return pack;
      }
      catch (Exception e)
      {
        if (e is SocketException)
        {
          SocketException s = e as SocketException;
          // As with TCP, a timeout only returns an empty array so ListenUDP can re-check isActive.
          if (s.ErrorCode == (int)SocketError.TimedOut || s.ErrorCode == (int)SocketError.WouldBlock)
          {
            // Operation timed out or would block
            udp.Blocking = true;
            return new byte[0];
          }
        }
        Console.WriteLine("Packet read error...");
        OnGarnelinMessage("UDP packet read error...");
        OnGarnelinMessage(ErrorInfo(e));
        // A UDP failure also sets the shared flag, so it triggers a reconnect of both sockets.
        isError = true;
        return new byte[0];
      }
    }

    /// <summary>
    /// Create error info string for event reporting
    /// </summary>
    /// <param name="e">Exception</param>
    /// <returns>Error info string</returns>
    private string ErrorInfo(Exception e)
    {
      // The message holds the exception type, its message and the stack trace on separate lines.
      return "GARNELIN ERROR : " + e.GetType() + "\r\n   " + e.Message + "\r\n" + e.StackTrace;
    }
    /// <summary>
    /// Create packet info string for event reporting
    /// </summary>
    /// <param name="type">Packet type</param>
    /// <param name="pack">Packet</param>
    /// <param name="read">Packet was read (from queue)</param>
    /// <returns>Packet info string</returns>
    private string PacketInfo(string type, Byte[] pack, bool read)
    {
      string raw = "";
      // Lists at most the first 32 bytes as decimal values separated by spaces, followed by "..."
      // when the packet is longer.
      for (int b = 0; b < 32 && b < pack.Length; b++) raw += pack[b] + " ";
      if (pack.Length > 32) raw += "...";
      // read selects the wording: a warning about an unknown incoming packet, or an error about a
      // packet that could not be written.
      return read
        ? "GARNELIN WARNING : Unknown " + type + " packet\r\n   " + raw.Trim()
        : "GARNELIN ERROR : Packet not written\r\n   " + raw.Trim();
    }


    #region Events
    /*** GarnelinMessage event ***/
    public event GarnelinMessageHandler onGarnelinMessage;
    protected virtual void OnGarnelinMessage(string e)
    {
      // Like every On method here, it raises the event on the thread that called it. Events from
      // ListenTCP and ListenUDP run on those threads, and a handler that throws ends that listener
      // thread.
      if (onGarnelinMessage != null) onGarnelinMessage(this, e);
    }
    /*** onConnectionOpen event ***/
    public event ConnectionOpenHandler onConnectionOpen;
    protected virtual void OnConnectionOpen(Event.ServerVersion e)
    {
      // Raised on the thread that called ConnectionOpen, only after a successful handshake.
      if (this.onConnectionOpen != null) onConnectionOpen(this, e);
    }
    /*** onConnectionClose event ***/
    public event ConnectionCloseHandler onConnectionClose;
    protected virtual void OnConnectionClose()
    {
      // Raised on the thread that called ConnectionClose, which is the sender thread when the
      // reconnect budget runs out.
      if (this.onConnectionClose != null) onConnectionClose(this);
    }
    /*** onConnectionRenew event ***/
    public event ConnectionRenewHandler onConnectionRenew;
    protected virtual void OnConnectionRenew(TimeSpan t)
    {
      // Raised on the sender thread with the time elapsed since the first failure of the reconnect
      // run.
      if (this.onConnectionRenew != null) onConnectionRenew(this, t);
    }
    /*** ServerVersion event ***/
    public event ServerVersionHandler onServerVersion;
    protected virtual void OnServerVersion(Event.ServerVersion e)
    {
      // Receives VER packets seen by ListenTCP, including the reply to a reconnect handshake.
      if (onServerVersion != null) onServerVersion(this, e);
    }
    /*** PingReply event ***/
    public event PingReplyHandler onPingReply;
    protected virtual void OnPingReply()
    {
      if (onPingReply != null) onPingReply(this);
    }
    /*** MultiInfo event ***/
    public event MultiInfoHandler onMultiInfo;
    protected virtual void OnMultiInfo(Event.MultiInfo e)
    {
      if (onMultiInfo != null) onMultiInfo(this, e);
    }
    /*** MultiCar event ***/
    public event MultiCarHandler onMultiCar;
    protected virtual void OnMultiCar(Event.MultiCar e)
    {
      // Raised from both ListenTCP and ListenUDP, since MCI packets can come over either socket.
      if (onMultiCar != null) onMultiCar(this, e);
    }
    /*** NodeLap event ***/
    public event NodeLapHandler onNodeLap;
    protected virtual void OnNodeLap(Event.NodeLap e)
    {
      // Like onMultiCar, it can be raised from either listener thread.
      if (onNodeLap != null) onNodeLap(this, e);
    }
    /*** NewConnection event ***/
    public event NewConnectionHandler onNewConnection;
    protected virtual void OnNewConnection(Event.NewConnection e)
    {
      if (onNewConnection != null) onNewConnection(this, e);
    }
    /*** RaceStart event ***/
    public event RaceStartHandler onRaceStart;
    protected virtual void OnRaceStart(Event.RaceStart e)
    {
      if (onRaceStart != null) onRaceStart(this, e);
    }
    /*** NewPlayer event ***/
    public event NewPlayerHandler onNewPlayer;
    protected virtual void OnNewPlayer(Event.NewPlayer e)
    {
      if (onNewPlayer != null) onNewPlayer(this, e);
    }
    /*** ConnectionLeave event ***/
    public event ConnectionLeaveHandler onConnectionLeave;
    protected virtual void OnConnectionLeave(Event.ConnectionLeave e)
    {
      if (onConnectionLeave != null) onConnectionLeave(this, e);
    }
    /*** PlayerLeave event ***/
    public event PlayerLeaveHandler onPlayerLeave;
    protected virtual void OnPlayerLeave(Event.PlayerLeave e)
    {
      if (onPlayerLeave != null) onPlayerLeave(this, e);
    }
    /*** PlayerPits event ***/
    public event PlayerPitsHandler onPlayerPits;
    protected virtual void OnPlayerPits(Event.PlayerPits e)
    {
      if (onPlayerPits != null) onPlayerPits(this, e);
    }
    /*** ServerState event ***/
    public event ServerStateHandler onServerState;
    protected virtual void OnServerState(Event.ServerState e)
    {
      if (onServerState != null) onServerState(this, e);
    }
    /*** InSimInfo event ***/
    public event InSimInfoHandler onInSimInfo;
    protected virtual void OnInSimInfo(Event.InSimInfo e)
    {
      if (onInSimInfo != null) onInSimInfo(this, e);
    }
    /*** CameraPosition event ***/
    public event CameraPositionHandler onCameraPosition;
    protected virtual void OnCameraPosition(Event.CameraPosition e)
    {
      if (onCameraPosition != null) onCameraPosition(this, e);
    }
    /*** Message event ***/
    public event MessageHandler onMessage;
    protected virtual void OnMessage(Event.Message e)
    {
      if (onMessage != null) onMessage(this, e);
    }
    /*** VoteCancelled event ***/
    public event VoteCancelledHandler onVoteCancelled;
    protected virtual void OnVoteCancelled()
    {
      if (onVoteCancelled != null) onVoteCancelled(this);
    }
    /*** RaceEndScreen event ***/
    public event RaceEndScreenHandler onRaceEndScreen;
    protected virtual void OnRaceEndScreen()
    {
      if (onRaceEndScreen != null) onRaceEndScreen(this);
    }
    /*** MultiEnd event ***/
    public event MultiEndHandler onMultiEnd;
    protected virtual void OnMultiEnd()
    {
      if (onMultiEnd != null) onMultiEnd(this);
    }
    /*** RaceCleared event ***/
    public event RaceClearedHandler onRaceCleared;
    protected virtual void OnRaceCleared()
    {
      if (onRaceCleared != null) onRaceCleared(this);
    }
    /*** AutoXCleared event ***/
    public event AutoXClearedHandler onAutoXCleared;
    protected virtual void OnAutoXCleared()
    {
      if (onAutoXCleared != null) onAutoXCleared(this);
    }
    /*** VoteAction event ***/
    public event VoteActionHandler onVoteAction;
    protected virtual void OnVoteAction(Event.VoteAction e)
    {
      if (onVoteAction != null) onVoteAction(this, e);
    }
    /*** RaceTime event ***/
    public event RaceTimeHandler onRaceTime;
    protected virtual void OnRaceTime(Event.RaceTime e)
    {
      if (onRaceTime != null) onRaceTime(this, e);
    }
    /*** VoteNotify event ***/
    public event VoteNotifyHandler onVoteNotify;
    protected virtual void OnVoteNotify(Event.VoteNofify e)
    {
      if (onVoteNotify != null) onVoteNotify(this, e);
    }
    /*** PlayerRename event ***/
    public event PlayerRenameHandler onPlayerRename;
    protected virtual void OnPlayerRename(Event.PlayerRename e)
    {
      if (onPlayerRename != null) onPlayerRename(this, e);
    }
    /*** ButtonFunction event ***/
    public event ButtonFunctionHandler onButtonFunction;
    protected virtual void OnButtonFunction(Event.ButtonFunction e)
    {
      if (onButtonFunction != null) onButtonFunction(this, e);
    }
    /*** CarReset event ***/
    public event CarResetHandler onCarReset;
    protected virtual void OnCarReset(Event.CarReset e)
    {
      if (onCarReset != null) onCarReset(this, e);
    }
    /*** ButtonClick event ***/
    public event ButtonClickHandler onButtonClick;
    protected virtual void OnButtonClick(Event.ButtonClick e)
    {
      if (onButtonClick != null) onButtonClick(this, e);
    }
    /*** ButtonType event ***/
    public event ButtonTypeHandler onButtonType;
    protected virtual void OnButtonType(Event.ButtonType e)
    {
      if (onButtonType != null) onButtonType(this, e);
    }
    /*** AutoXInfo event ***/
    public event AutoXInfoHandler onAutoXInfo;
    protected virtual void OnAutoXInfo(Event.AutoXInfo e)
    {
      if (onAutoXInfo != null) onAutoXInfo(this, e);
    }
    /*** AutoXObject event ***/
    public event AutoXObjectHandler onAutoXObject;
    protected virtual void OnAutoXObject(Event.AutoXObject e)
    {
      if (onAutoXObject != null) onAutoXObject(this, e);
    }
    /*** RaceReorder event ***/
    public event RaceReorderHandler onRaceReorder;
    protected virtual void OnRaceReorder(Event.RaceReorder e)
    {
      if (onRaceReorder != null) onRaceReorder(this, e);
    }
    /*** RaceResults event ***/
    public event RaceResultsHandler onRaceResults;
    protected virtual void OnRaceResults(Event.RaceResults e)
    {
      if (onRaceResults != null) onRaceResults(this, e);
    }
    /*** PlayerFinish event ***/
    public event PlayerFinishHandler onPlayerFinish;
    protected virtual void OnPlayerFinish(Event.PlayerFinish e)
    {
      if (onPlayerFinish != null) onPlayerFinish(this, e);
    }
    /*** PlayerLap event ***/
    public event PlayerLapHandler onPlayerLap;
    protected virtual void OnPlayerLap(Event.PlayerLap e)
    {
      if (onPlayerLap != null) onPlayerLap(this, e);
    }
    /*** PlayerSplit event ***/
    public event PlayerSplitHandler onPlayerSplit;
    protected virtual void OnPlayerSplit(Event.PlayerSplit e)
    {
      if (onPlayerSplit != null) onPlayerSplit(this, e);
    }
    /*** PitStart event ***/
    public event PitStartHandler onPitStart;
    protected virtual void OnPitStart(Event.PitStart e)
    {
      if (onPitStart != null) onPitStart(this, e);
    }
    /*** PitFinish event ***/
    public event PitFinishHandler onPitFinish;
    protected virtual void OnPitFinish(Event.PitFinish e)
    {
      if (onPitFinish != null) onPitFinish(this, e);
    }
    /*** PitLane event ***/
    public event PitLaneHandler onPitLane;
    protected virtual void OnPitLane(Event.PitLane e)
    {
      if (onPitLane != null) onPitLane(this, e);
    }
    /*** CameraChanged event ***/
    public event CameraChangedHandler onCameraChanged;
    protected virtual void OnCameraChanged(Event.CameraChanged e)
    {
      if (onCameraChanged != null) onCameraChanged(this, e);
    }
    /*** PlayerPenalty event ***/
    public event PlayerPenaltyHandler onPlayerPenalty;
    protected virtual void OnPlayerPenalty(Event.PlayerPenalty e)
    {
      if (onPlayerPenalty != null) onPlayerPenalty(this, e);
    }
    /*** CarRaceFlag event ***/
    public event CarRaceFlagHandler onCarRaceFlag;
    protected virtual void OnCarRaceFlag(Event.CarRaceFlag e)
    {
      if (onCarRaceFlag != null) onCarRaceFlag(this, e);
    }
    /*** CarTakeOver event ***/
    public event CarTakeOverHandler onCarTakeOver;
    protected virtual void OnCarTakeOver(Event.CarTakeOver e)
    {
      if (onCarTakeOver != null) onCarTakeOver(this, e);
    }
    /*** PlayerChanged event ***/
    public event PlayerChangedHandler onPlayerChanged;
    protected virtual void OnPlayerChanged(Event.PlayerChanged e)
    {
      if (onPlayerChanged != null) onPlayerChanged(this, e);
    }

    #endregion


    #region ListenTCP
    /// <summary>
    /// TCP packet handling
    /// </summary>
    private void ListenTCP()
    {
      try
      {
        OnGarnelinMessage("Starting thread : " + Thread.CurrentThread.Name);
        // The loop re-checks isActive only between reads, which the receive timeout makes happen
        // at least every couple of seconds.
        while (isActive)
        {
          Byte[] pack = PacketReadTCP();
          // An empty array means a timeout, an inactive connection or a pending error, none of
          // which carry data.
          if (pack.Length == 0) continue;
          // Every packet accepted here is a multiple of 4 bytes long; anything else is treated as
          // a corrupt stream and flags a reconnect.
          if (pack.Length % 4 != 0)
          {
            Console.WriteLine("Unknown TCP packet...");
            OnGarnelinMessage(PacketInfo("TCP", pack, true));
            this.isError = true;
            continue;
          }

          // Byte 1 of each packet holds its type, which selects the Event class built from the
          // whole array.
          switch ((Enums.ISP)pack[1])
          {
            case Enums.ISP.VER:
              OnServerVersion(new Event.ServerVersion(pack));
              break;

            case Enums.ISP.TINY:
              // For TINY packets, byte 3 holds the subtype that selects the event.
              switch ((Enums.TINY)pack[3])
              {
                case Enums.TINY.NONE:
                  // The host's keep-alive is answered by queueing a TINY_NONE back through
                  // KeepAlive.
                  KeepAlive();
                  break;
                case Enums.TINY.REPLY:
                  OnPingReply();
                  break;
                case Enums.TINY.VTC:
                  OnVoteCancelled();
                  break;
                case Enums.TINY.MPE:
                  OnMultiEnd();
                  break;
                case Enums.TINY.REN:
                  OnRaceEndScreen();
                  break;
                case Enums.TINY.CLR:
                  OnRaceCleared();
                  break;
                case Enums.TINY.AXC:
                  OnAutoXCleared();
                  break;
                default:
                  Console.WriteLine("Unknown TINY packet...");
                  OnGarnelinMessage(PacketInfo("TCP ISP TINY", pack, true));
                  // Unknown subtypes flag an error as well, so they lead to a reconnect, not just
                  // a warning.
                  this.isError = true;
                  break;
              }
              break;

            case Enums.ISP.SMALL:
              // SMALL packets also carry their subtype in byte 3.
              switch ((Enums.SMALL)pack[3])
              {
                case Enums.SMALL.VTA:
                  OnVoteAction(new Event.VoteAction(pack));
                  break;
                case Enums.SMALL.RTP:
                  OnRaceTime(new Event.RaceTime(pack));
                  break;
                default:
                  Console.WriteLine("Unknown SMALL packet...");
                  OnGarnelinMessage(PacketInfo("TCP ISP SMALL", pack, true));
                  this.isError = true;
                  break;
              }
              break;

            case Enums.ISP.STA:
              OnServerState(new Event.ServerState(pack));
              break;

            case Enums.ISP.CPP:
              OnCameraPosition(new Event.CameraPosition(pack));
              break;

            case Enums.ISP.ISM:
              OnMultiInfo(new Event.MultiInfo(pack));
              break;

            case Enums.ISP.MSO:
              OnMessage(new Event.Message(pack));
              break;

            case Enums.ISP.III:
              OnInSimInfo(new Event.InSimInfo(pack));
              break;

            case Enums.ISP.VTN:
              OnVoteNotify(new Event.VoteNofify(pack));
              break;

            case Enums.ISP.RST:
              OnRaceStart(new Event.RaceStart(pack));
              break;

            case Enums.ISP.NCN:
              OnNewConnection(new Event.NewConnection(pack));
              break;

            case Enums.ISP.CNL:
              OnConnectionLeave(new Event.ConnectionLeave(pack));
              break;

            case Enums.ISP.CPR:
              OnPlayerRename(new Event.PlayerRename(pack));
              break;

            case Enums.ISP.NPL:
              OnNewPlayer(new Event.NewPlayer(pack));
              break;

            case Enums.ISP.PLP:
              OnPlayerPits(new Event.PlayerPits(pack));
              break;

            case Enums.ISP.PLL:
              OnPlayerLeave(new Event.PlayerLeave(pack));
              break;

            case Enums.ISP.LAP:
              OnPlayerLap(new Event.PlayerLap(pack));
              break;

            case Enums.ISP.SPX:
              OnPlayerSplit(new Event.PlayerSplit(pack));
              break;

            case Enums.ISP.PIT:
              OnPitStart(new Event.PitStart(pack));
              break;

            case Enums.ISP.PSF:
              OnPitFinish(new Event.PitFinish(pack));
              break;

            case Enums.ISP.PLA:
              OnPitLane(new Event.PitLane(pack));
              break;

            case Enums.ISP.CCH:
              OnCameraChanged(new Event.CameraChanged(pack));
              break;

            case Enums.ISP.PEN:
              OnPlayerPenalty(new Event.PlayerPenalty(pack));
              break;

            case Enums.ISP.TOC:
              OnCarTakeOver(new Event.CarTakeOver(pack));
              break;

            case Enums.ISP.FLG:
              OnCarRaceFlag(new Event.CarRaceFlag(pack));
              break;

            case Enums.ISP.PFL:
              OnPlayerChanged(new Event.PlayerChanged(pack));
              break;

            case Enums.ISP.FIN:
              OnPlayerFinish(new Event.PlayerFinish(pack));
              break;

            case Enums.ISP.RES:
              OnRaceResults(new Event.RaceResults(pack));
              break;

            case Enums.ISP.REO:
              OnRaceReorder(new Event.RaceReorder(pack));
              break;

            case Enums.ISP.NLP:
              OnNodeLap(new Event.NodeLap(pack));
              break;

            case Enums.ISP.MCI:
              OnMultiCar(new Event.MultiCar(pack));
              break;

            case Enums.ISP.CRS:
              OnCarReset(new Event.CarReset(pack));
              break;

            case Enums.ISP.BFN:
              OnButtonFunction(new Event.ButtonFunction(pack));
              break;

            case Enums.ISP.AXI:
              OnAutoXInfo(new Event.AutoXInfo(pack));
              break;

            case Enums.ISP.AXO:
              OnAutoXObject(new Event.AutoXObject(pack));
              break;

            case Enums.ISP.BTC:
              OnButtonClick(new Event.ButtonClick(pack));
              break;

            case Enums.ISP.BTT:
              OnButtonType(new Event.ButtonType(pack));
              break;

            default:
              Console.WriteLine("Unknown ISP packet...");
              OnGarnelinMessage(PacketInfo("TCP ISP", pack, true));
              // An unrecognised packet type forces a reconnect, so any new type the host may send
              // needs its own case here.
              this.isError = true;
              break;
          }
        }
      }
      catch (Exception e) { OnGarnelinMessage(ErrorInfo(e)); }
      // Printed after the loop ends, whether isActive was cleared or an exception (including one
      // from an event handler) stopped it.
      OnGarnelinMessage("Stopping thread : " + Thread.CurrentThread.Name);
    }
    #endregion


    #region ListenUDP
    /// <summary>
    /// UDP packet handling
    /// </summary>
    private void ListenUDP()
    {
      try
      {
        OnGarnelinMessage("Starting thread : " + Thread.CurrentThread.Name);
        // ListenUDP starts only when ConnectionOpen bound a UDP port.
        while (isActive)
        {
          Byte[] pack = PacketReadUDP();
          if (pack.Length == 0) continue;
          if (pack.Length % 4 != 0)
          {
            Console.WriteLine("Unknown UDP packet...");
            OnGarnelinMessage(PacketInfo("UDP", pack, true));
            this.isError = true;
            continue;
          }

          // An MCI datagram is accepted only if its count byte matches the number of 28-byte
          // records after the 4-byte header: a 60-byte datagram needs a count of (60 − 4) / 28 =
          // 2.
          if (pack[1] == (byte)Enums.ISP.MCI && pack[3] == (byte)((pack.Length - 4) / 28))
          {
            OnMultiCar(new Event.MultiCar(pack));
          }
          else if (pack[1] == (byte)Enums.ISP.NLP && pack[3] == (byte)((pack.Length - 4) / 6))
          {
            // NLP is checked the same way with 6-byte records: a 16-byte datagram needs a count of
            // (16 − 4) / 6 = 2.
            OnNodeLap(new Event.NodeLap(pack));
          }
          else if (pack.Length == 64 || pack.Length == 68)
          {
            // Datagrams that match neither InSim check are classified by length alone: 64 or 68
            // bytes go to OutSim and 92 or 96 bytes to OutGauge.
            OnOutSimData(new Event.OutSimData(pack));
          }
          else if (pack.Length == 92 || pack.Length == 96)
          {
            OnOutGaugeData(new Event.OutGaugeData(pack));
          }
          else
          {
            // Any other UDP datagram flags a reconnect of both sockets, the same as a bad TCP
            // packet.
            Console.WriteLine("Unknown ISP/OUT packet...");
            OnGarnelinMessage(PacketInfo("UDP ISP/OUT", pack, true));
            this.isError = true;
            continue;
          }
        }
      }
      catch (Exception e) { OnGarnelinMessage(ErrorInfo(e)); }
      OnGarnelinMessage("Stopping thread : " + Thread.CurrentThread.Name);
    }
    #endregion


    #region InSim protocol

    /// <summary>
    /// Initialise InSim with default settings
    /// </summary>
    public byte InSimOpen(
      /* IS_ISI */
      string adminPass,
      string insimName)
    {
      // Only queues an IS_ISI with UDP port 0 and fixed flags, prefix and interval; unlike
      // ConnectionOpen, it opens no socket, reads no reply and starts no threads.
      return PacketEnqueue(Encoder.IS_ISI(0, (UInt16)(Enums.HOST_INIT.KEEP_COLOURS | Enums.HOST_INIT.SEND_MULTICAR), 33, 100, Strings.GetBytes(adminPass), Strings.GetBytes(insimName)));
    }
    /// <summary>
    /// Initialise InSim with custom settings
    /// </summary>
    public byte InSimOpen(
      /* IS_ISI */
      string adminPass,
      string insimName,
      Enums.HOST_INIT initFlags,
      char prefixChar,
      TimeSpan updateInterval,
      UInt16 udpPort)
    {
      // initFlags is narrowed to a byte and the interval to whole milliseconds before encoding.
      return PacketEnqueue(Encoder.IS_ISI(udpPort, (byte)initFlags, (byte)prefixChar, (UInt16)updateInterval.TotalMilliseconds, Strings.GetBytes(adminPass), Strings.GetBytes(insimName)));
    }
    /// <summary>
    ///	Keep InSim connection alive
    /// </summary>
    public byte KeepAlive()
    {
      // Also queued by PacketDequeue every 1000 cycles and by ListenTCP in reply to the host's
      // TINY_NONE.
      return PacketEnqueue(Encoder.TINY_NONE());
    }
    /// <summary>
    /// Final instruction to LFS : close InSim - instruction
    /// </summary>
    public byte InSimClose()
    {
      // Only queues the close request; isActive stays set and the threads keep running.
      // ConnectionClose sends the same packet and also shuts the session down.
      return PacketEnqueue(Encoder.TINY_CLOSE());
    }
    /// <summary>
    /// Send message to host
    /// </summary>
    public byte SendTyped(
      /* IS_MST */ string message)
    {
      // The string overloads convert text with Strings.GetBytes; the byte-array overloads pass the
      // bytes to Encoder as given.
      return PacketEnqueue(Encoder.IS_MST(Strings.GetBytes(message)));
    }
    /// <summary>
    /// Send message to host
    /// </summary>
    public byte SendTyped(
      /* IS_MST */ Byte[] rawMsg)
    {
      return PacketEnqueue(Encoder.IS_MST(rawMsg));
    }
    /// <summary>
    /// Send message to host
    /// </summary>
    public byte SendExtended(
      /* IS_MSX */ string message)
    {
      return PacketEnqueue(Encoder.IS_MSX(Strings.GetBytes(message)));
    }
    /// <summary>
    /// Send message to local computer
    /// </summary>
    public byte SendToLocal(
      /* IS_MSL */ string message)
    {
      // Sound 0 is passed when no sound is chosen.
      return PacketEnqueue(Encoder.IS_MSL(0, Strings.GetBytes(message)));
    }
    /// <summary>
    /// Send message to local computer, with custom sound
    /// </summary>
    public byte SendToLocal(
      /* IS_MSL */ Enums.MSG_SOUND sound,
      string message)
    {
      return PacketEnqueue(Encoder.IS_MSL((byte)sound, Strings.GetBytes(message)));
    }
    /// <summary>
    /// Send message to connection
    /// </summary>
    public byte SendToConnection(
      /* IS_MTC */ Byte connectionID,
      string message)
    {
      // Addresses the message by connection ID with the player ID left at 0; SendToPlayer does the
      // reverse.
      return PacketEnqueue(Encoder.IS_MTC(connectionID, 0, Strings.GetBytes(message)));
    }
    /// <summary>
    /// Send message to connection
    /// </summary>
    public byte SendToConnection(
      /* IS_MTC */ Byte connectionID,
      Byte[] rawMsg)
    {
      return PacketEnqueue(Encoder.IS_MTC(connectionID, 0, rawMsg));
    }
    /// <summary>
    /// Send message to player
    /// </summary>
    public byte SendToPlayer(
      /* IS_MTC */ Byte playerID,
      string message)
    {
      return PacketEnqueue(Encoder.IS_MTC(0, playerID, Strings.GetBytes(message)));
    }
    /// <summary>
    /// Send message to player
    /// </summary>
    public byte SendToPlayer(
      /* IS_MTC */ Byte playerID,
      Byte[] rawMsg)
    {
      return PacketEnqueue(Encoder.IS_MTC(0, playerID, rawMsg));
    }
    /// <summary>
    ///	Send key press to LFS
    /// </summary>
    /// <param name="character">Key character</param>
    /// <returns></returns>
    public byte SendCharacter(
      /* IS_SCH */ char character)
    {
      // Casting char to byte keeps only the low 8 bits, so characters above 255 are sent as a
      // different byte.
      return PacketEnqueue(Encoder.IS_SCH((byte)character, 0));
    }

    /// <summary>
    ///	Send key press to LFS
    /// </summary>
    /// <param name="character">Key character</param>
    /// <param name="modificators">Key modificators</param>
    /// <returns></returns>
    public byte SendCharacter(
      /* IS_SCH */ char character,
      Enums.EXT_MODIF modificators)
    {
      return PacketEnqueue(Encoder.IS_SCH((byte)character, (byte)modificators));
    }

    /// <summary>
    /// Set a new state
    /// </summary>
    /// <param name="gameFlag">New state</param>
    /// <param name="switchOn">Boolean state flag</param>
    /// <returns></returns>
    public byte SetStateFlag(
      /* IS_SFP */ Enums.GAME_SET gameFlag,
      bool switchOn)
    {
      // true is sent as 1 and false as 0.
      return PacketEnqueue(Encoder.IS_SFP((UInt16)gameFlag, (Byte)(switchOn ? 1 : 0)));
    }

    /// <summary>
    ///	Select a new viewed car
    /// </summary>
    /// <param name="viewedPlayerID"></param>
    /// <param name="cameraView"></param>
    /// <returns></returns>
    public byte SetCarCamera(
      /* IS_SCC */ Byte viewedPlayerID,
      Enums.CAM_VIEW cameraView)
    {
      return PacketEnqueue(Encoder.IS_SCC(viewedPlayerID, (Byte)cameraView));
    }

    /// <summary>
    /// Set position, orientation and view mode for custom camera
    /// </summary>
    /// <param name="cam">Custom camera state container obj</param>
    /// <returns></returns>
    public byte SetCameraPosition(
      /* IS_CPP */
      Camera cam)
    {
      // Positions are scaled by 65536 and truncated: an X of 1.5 becomes 98304.
      int[] pos = new int[3];
      pos[0] = (int)(cam.Position.X * 65536f);
      pos[1] = (int)(cam.Position.Y * 65536f);
      pos[2] = (int)(cam.Position.Z * 65536f);
      // Angles in degrees are scaled so 180 maps to 32768: a heading of 90 becomes 16384. The four
      // camera booleans each add one CAM_STATE bit, and booleans left off add 0.
      return PacketEnqueue(Encoder.IS_CPP(pos,
        (UInt16)(cam.Heading * 32768f / 180f), (UInt16)(cam.Pitch * 32768f / 180f), (UInt16)(cam.Roll * 32768f / 180f),
        cam.ViewedPlayerID, (Byte)cam.CameraView, cam.FieldOfVision, (UInt16)cam.MoveTime.TotalMilliseconds,
        (UInt16)((cam.InShiftUMode ? Enums.CAM_STATE.SHIFTU_NORMAL : 0) | (cam.InShiftUHigh ? Enums.CAM_STATE.SHIFTU_HIGH : 0) | (cam.InShiftUFollow ? Enums.CAM_STATE.SHIFTU_FOLLOW : 0) | (cam.OverridingView ? Enums.CAM_STATE.VIEW_OVERRIDE : 0))));
    }

    /// <summary>
    /// Set position, orientation and view mode for custom camera
    /// </summary>
    /// <param name="position">Camera position</param>
    /// <param name="heading">Camera heading</param>
    /// <param name="pitch">Camera pitch</param>
    /// <param name="roll">Camera roll</param>
    /// <param name="viewedPlayerID">Viewed player ID</param>
    /// <param name="cameraView">Camera view mode</param>
    /// <param name="fieldOfVision">Camera FOV</param>
    /// <param name="moveTime">Camera move time</param>
    /// <param name="cameraState">Camera state flags</param>
    /// <returns></returns>
    public byte SetCameraPosition(
      /* IS_CPP */
      Vector position, float heading, float pitch, float roll,
      Byte viewedPlayerID, Enums.CAM_VIEW cameraView, float fieldOfVision, TimeSpan moveTime, Enums.CAM_STATE cameraState)
    {
      // Same scaling as the Camera overload, but the state flags are passed in as one value.
      int[] pos = new int[3];
      pos[0] = (int)(position.X * 65536f);
      pos[1] = (int)(position.Y * 65536f);
      pos[2] = (int)(position.Z * 65536f);
      // moveTime is sent as whole milliseconds narrowed to UInt16.
      return PacketEnqueue(Encoder.IS_CPP(pos,
        (UInt16)(heading * 32768f / 180f), (UInt16)(pitch * 32768f / 180f), (UInt16)(roll * 32768f / 180f),
        viewedPlayerID, (Byte)cameraView, fieldOfVision, (UInt16)moveTime.TotalMilliseconds,
        (UInt16)cameraState));
    }

    /// <summary>
    /// Request a screen mode change
    /// </summary>
    public byte SetScreenMode(
      /* IS_MOD*/ int colors, int refresh,
      int width, int height)
    {
      return PacketEnqueue(Encoder.IS_MOD(colors, refresh, width, height));
    }
    /// <summary>
    /// Request a new qualifying order
    /// </summary>
    public byte SetReorder(
      /* IS_REO */ byte[] PlayerIDs)
    {
      return PacketEnqueue(Encoder.IS_REO(PlayerIDs));
    }

    /// <summary>
    ///	Remove all buttons created by this connection
    /// </summary>
    public byte ButtonsClear(Byte connectionID)
    {
      // Clears the buttons for the given connection ID.
      return PacketEnqueue(Encoder.IS_BFN((Byte)Enums.BTN_FUNC.CLEAR_BUTTONS, connectionID, 0));
    }
    /// <summary>
    /// Remove all buttons created by this connection
    /// </summary>
    public byte ButtonsClear(bool allConnections)
    {
      // true becomes connection ID 255 and false becomes 0; the button-show and delete overloads
      // with allConnections map it the same way.
      return PacketEnqueue(Encoder.IS_BFN((Byte)Enums.BTN_FUNC.CLEAR_BUTTONS, (Byte)(allConnections ? 255 : 0), 0));
    }
    /// <summary>
    /// Remove a specified button
    /// </summary>
    public byte ButtonDelete(Byte connectionID, Byte clickID)
    {
      return PacketEnqueue(Encoder.IS_BFN((Byte)Enums.BTN_FUNC.DELETE_BUTTON, connectionID, clickID));
    }
    /// <summary>
    /// Remove a specified button
    /// </summary>
    public byte ButtonDelete(bool allConnections, Byte clickID)
    {
      return PacketEnqueue(Encoder.IS_BFN((Byte)Enums.BTN_FUNC.DELETE_BUTTON, (Byte)(allConnections ? 255 : 0), clickID));
    }
    /// <summary>
    /// Remove a specified button
    /// </summary>
    public byte ButtonDelete(Byte connectionID, Button btn)
    {
      // Only the button's ClickID is used to choose what to delete.
      return PacketEnqueue(Encoder.IS_BFN((Byte)Enums.BTN_FUNC.DELETE_BUTTON, connectionID, btn.ClickID));
    }
    /// <summary>
    /// Remove a specified button
    /// </summary>
    public byte ButtonDelete(bool allConnections, Button btn)
    {
      return PacketEnqueue(Encoder.IS_BFN((Byte)Enums.BTN_FUNC.DELETE_BUTTON, (Byte)(allConnections ? 255 : 0), btn.ClickID));
    }

    /// <summary>
    /// Create a new button OR Modify existing button and request redraw
    /// </summary>
    public byte ButtonShow(Byte connectionID, Button btn)
    {
      // prepare text
      Byte[] text;
      // The button text is laid out below within a 240-byte limit before being handed to IS_BTN.
      Byte[] textBytes = Strings.GetBytes(btn.Text);

      if (String.IsNullOrEmpty(btn.Caption))
      {
        // Without a caption the text is used alone, cut off after 240 bytes.
        text = new Byte[Math.Min(240, textBytes.Length)];
        Array.Copy(textBytes, 0, text, 0, Math.Min(textBytes.Length, text.Length));
      }
      else
      {
        Byte[] captionBytes = Strings.GetBytes(btn.Caption);
        // With a caption the layout is a zero byte, the caption, a zero byte, then the text. A
        // 5-byte caption with 10 bytes of text gives 17 bytes: zero at 0, caption at 1 to 5, zero
        // at 6, text at 7 to 16.
        text = new Byte[Math.Min(240, captionBytes.Length + textBytes.Length + 2)];
        
        text[0] = 0; // flag for start of 'caption'

        // The caption may fill at most the length minus 2. A 300-byte caption with 10 bytes of
        // text gives 240 bytes: the caption takes 1 to 238, the separator sits at 239, and no text
        // fits.
        Array.Copy(captionBytes, 0, text, 1, Math.Min(captionBytes.Length, text.Length - 2));
        text[Math.Min(captionBytes.Length, text.Length - 2) + 1] = 0; // flag for start of 'text'
        Array.Copy(textBytes, 0, text, Math.Min(captionBytes.Length, text.Length - 2) + 2, Math.Min(textBytes.Length, text.Length - Math.Min(captionBytes.Length, text.Length - 2) - 2));
      }
      
      // AlwaysVisible sets 128 in its byte, and Initialize adds 128 to NumChars, so NumChars 20
      // becomes 148; NumChars must stay below 128 to keep the two apart. The style byte is the
      // plain sum of the colour, alignment, back colour and clickable values.
      return PacketEnqueue(Encoder.IS_BTN(connectionID, btn.ClickID,
        (Byte)(btn.AlwaysVisible ? 128 : 0),
        (Byte)((int)btn.TextColour + (int)btn.TextAlignment + (int)btn.BackColour + (btn.Clickable ? (int)Enums.BTN_STYLE.CAN_CLICK : 0)),
        (Byte)(btn.NumChars + (btn.Initialize ? 128 : 0)),
        (Byte)btn.Left, (Byte)btn.Top, (Byte)btn.Width, (Byte)btn.Height, text));
    }
    /// <summary>
    /// Create a new button OR Modify existing button and request redraw
    /// </summary>
    public byte ButtonShow(bool allConnections, Button btn)
    {
      // Delegates to the Button overload, so the caption layout and 240-byte limit apply here as
      // well.
      return ButtonShow((byte)(allConnections ? 255 : 0), btn);
    }
    /// <summary>
    /// Create a new button OR Modify existing button and request redraw
    /// </summary>
    public byte ButtonShow(Byte connectionID, Byte clickID, bool alwaysVisible, Enums.BTN_STYLE style, int numChars, int left, int top, int width, int height, string text)
    {
      // Passes the text bytes as given, without the caption layout or the 240-byte limit, and
      // numChars is narrowed to a byte with no Initialize flag.
      return PacketEnqueue(Encoder.IS_BTN(connectionID, clickID,
        (Byte)(alwaysVisible ? 128 : 0),
        (Byte)style, (Byte)numChars, (Byte)left, (Byte)top, (Byte)width, (Byte)height,
        Strings.GetBytes(text)));
    }

    /// <summary>
    /// Get version information (TCP only)
    /// </summary>
    public byte GetVersion()
    {
      // The reply is dispatched by ListenTCP through onServerVersion.
      return PacketEnqueue(Encoder.TINY_VER());
    }
    /// <summary>
    /// Send ping request
    /// </summary>
    public byte GetPing()
    {
      // The reply is expected as a TINY REPLY, which ListenTCP raises as onPingReply.
      return PacketEnqueue(Encoder.TINY_PING());
    }
    /// <summary>
    /// Get shared camera position
    /// </summary>
    public byte GetCamera()
    {
      // Like the other Get methods, this only queues a TINY request and returns its request ID;
      // any answer arrives later as an event on the listener thread.
      return PacketEnqueue(Encoder.TINY_SCP());
    }
    /// <summary>
    /// Get current state
    /// </summary>
    public byte GetState()
    {
      return PacketEnqueue(Encoder.TINY_SST());
    }
    /// <summary>
    /// Race start time - 0 if race not in progress
    /// </summary>
    public byte GetRaceTime()
    {
      return PacketEnqueue(Encoder.TINY_GTH());
    }
    /// <summary>
    /// Get multi screen info
    /// </summary>
    public byte GetMultiInfo()
    {
      return PacketEnqueue(Encoder.TINY_ISM());
    }
    /// <summary>
    /// Get individual screen info for ALL connections
    /// </summary>
    public byte GetConnections()
    {
      return PacketEnqueue(Encoder.TINY_NCN());
    }
    /// <summary>
    /// Get individual screen info for ALL players
    /// </summary>
    public byte GetPlayers()
    {
      return PacketEnqueue(Encoder.TINY_NPL());
    }
    /// <summary>
    /// Get final race results
    /// </summary>
    public byte GetResults()
    {
      return PacketEnqueue(Encoder.TINY_RES());
    }
    /// <summary>
    /// Get node and lap information
    /// </summary>
    public byte GetNodeLap()
    {
      // Node and lap replies may arrive on TCP or, when a UDP port is open, on UDP, through
      // onNodeLap.
      return PacketEnqueue(Encoder.TINY_NLP());
    }
    /// <summary>
    /// Get information about all active cars
    /// </summary>
    public byte GetMutiCar()
    {
      return PacketEnqueue(Encoder.TINY_MCI());
    }
    /// <summary>
    /// Get the state of the locked order
    /// </summary>
    public byte GetOrder()
    {
      return PacketEnqueue(Encoder.TINY_REO());
    }
    /// <summary>
    /// Get race start parameters
    /// </summary>
    public byte GetRaceStart()
    {
      return PacketEnqueue(Encoder.TINY_RST());
    }
    /// <summary>
    /// Get autocross start info
    /// </summary>
    public byte GetAutoX()
    {
      return PacketEnqueue(Encoder.TINY_AXI());
    }
    
    /// <summary>
    /// Cancel current vote
    /// </summary>
    public byte CancelVote()
    {
      return PacketEnqueue(Encoder.TINY_VTC());
    }

    /// <summary>
    /// Start OutSim data output
    /// </summary>
    /// <returns></returns>
    public byte StartOutSim(TimeSpan sendInterval)
    {
      // The interval is sent as whole milliseconds; incoming OutSim data is recognised by
      // ListenUDP only by datagram length.
      return PacketEnqueue(Encoder.SMALL_SSP((uint)sendInterval.TotalMilliseconds));
    }
    /// <summary>
    /// Start OutGauge data output
    /// </summary>
    public byte StartOutGauge(TimeSpan sendInterval)
    {
      // As with StartOutSim, the interval goes out as whole milliseconds, and ListenUDP recognises
      // OutGauge datagrams by length alone.
      return PacketEnqueue(Encoder.SMALL_SSG((uint)sendInterval.TotalMilliseconds));
    }
    /// <summary>
    /// Stops in-game chronometer
    /// </summary>
    public byte TimeStop()
    {
      // A value of 1 stops the clock and TimeStart sends 0 to restart it.
      return PacketEnqueue(Encoder.SMALL_TMS(1));
    }
    /// <summary>
    /// Starts in-game chronometer
    /// </summary>
    public byte TimeStart()
    {
      return PacketEnqueue(Encoder.SMALL_TMS(0));
    }
    /// <summary>
    /// Enables stepping mode by specifying the time step value
    /// </summary>
    public byte TimeStep(TimeSpan timeStep)
    {
      // The step is sent in units of 10 ms, truncated: 250 ms becomes 25.
      return PacketEnqueue(Encoder.SMALL_STP((uint)(timeStep.TotalMilliseconds / 10d)));
    }
    /// <summary>
    /// Sets the delay used to send some packets
    /// </summary>
    public byte SetInterval(TimeSpan updateInterval)
    {
      // The interval is sent as whole milliseconds.
      return PacketEnqueue(Encoder.SMALL_NLI((uint)updateInterval.TotalMilliseconds));
    }

    #endregion


    #region OutGauge event
    /*** OutGaugeData event ***/
    public event OutGaugeDataHandler onOutGaugeData;
    protected virtual void OnOutGaugeData(Event.OutGaugeData e)
    {
      // Raised on the UDP listener thread, so a handler that throws stops UDP reception.
      if (onOutGaugeData != null) onOutGaugeData(this, e);
    }
    /*** OutSimData event ***/
    public event OutSimDataHandler onOutSimData;
    protected virtual void OnOutSimData(Event.OutSimData e)
    {
      // Also raised on the UDP listener thread, for datagrams of 64 or 68 bytes.
      if (this.onOutSimData != null) onOutSimData(this, e);
    }
    #endregion

  }
}
