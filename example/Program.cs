// A short example of the library: connects, prints a few events, sends a message, shows a button,
// asks for the state and closes on Enter or at the end of its input.
// Usage: mono Example.exe HOST PORT   (telemetry arrives on UDP port PORT + 100)
using System;
using LiveForSpeed.InSim.Garnelin;

static class Program
{
    static void Main(string[] args)
    {
        Connection insim = new Connection();
        insim.onConnectionOpen += (c, e) => Console.WriteLine("Connected to " + e.ProductType + " " + e.HostVersion + ", InSim " + e.InSimVersion);
        insim.onServerState += (c, e) => Console.WriteLine("Track " + e.TrackName + ", " + e.Weather.Description + ", " + e.Wind.Description);
        insim.onNewConnection += (c, e) => Console.WriteLine("New connection " + e.UserName + " (" + e.NickName + ")");
        insim.onMessage += (c, e) => Console.WriteLine("Message: " + e.MessageText);
        insim.onButtonClick += (c, e) => Console.WriteLine("Button " + e.ClickID + " clicked by " + e.ConnectionID);
        insim.onOutGaugeData += (c, e) => Console.WriteLine("OutGauge " + e.CarName + " gear " + e.CarGear + ", " + e.CarSpeed + " m/s");

        if (!insim.ConnectionOpen(args[0], int.Parse(args[1]), "", "Example", 1000, true)) return;

        insim.SendTyped("Hello from the example");
        insim.ButtonShow(true, new Button(1, "Click me", 80, 90, 40, 8, true));
        insim.GetState();

        Console.ReadLine();
        insim.ConnectionClose();
    }
}
