// Stand-in for the game's web services: starts the StandIn on 127.0.0.1 at the port given
// (0 or none picks a free one) and runs until stopped. The game reaches it through
// http_proxy=http://127.0.0.1:PORT.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: GameServer [port]");
                return 2;
            }

            var standIn = new StandIn();
            standIn.Start(port);
            Console.WriteLine($"Game services stand-in listening on http://127.0.0.1:{standIn.Port}/");

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.Wait();
            standIn.Stop();
            return 0;
        }
    }
}
