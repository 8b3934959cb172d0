// STAND-IN console for the game's InSim host (see InSimHost.cs).
// Usage: mono InSimHost.exe PORT [VERSION PRODUCT INSIMVERSION]
// Input lines: "tcp <hex>" sends a packet, "udp <hex>" sends a datagram, "drop" closes the client.
using System;

namespace LiveForSpeed.InSim.Garnelin.Stubs
{
    static class Program
    {
        static void Main(string[] args)
        {
            InSimHost host = new InSimHost(int.Parse(args[0]),
                args.Length > 1 ? args[1] : "0.6U", args.Length > 2 ? args[2] : "S3", args.Length > 3 ? UInt16.Parse(args[3]) : (UInt16)9);
            host.PacketReceived += p => Console.WriteLine(InSimHost.Name(p) + " " + BitConverter.ToString(p).Replace('-', ' '));
            host.Start();
            Console.WriteLine("InSim host stand-in on 127.0.0.1:" + args[0]);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new[] { ' ' }, 2);
                try
                {
                    if (words[0] == "tcp") host.Send(Hex(words[1]));
                    else if (words[0] == "udp") host.SendUdp(Hex(words[1]));
                    else if (words[0] == "drop") host.Drop();
                }
                catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            }
        }

        static byte[] Hex(string text)
        {
            text = text.Replace(" ", "");
            byte[] bytes = new byte[text.Length / 2];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(text.Substring(i * 2, 2), 16);
            return bytes;
        }
    }
}
