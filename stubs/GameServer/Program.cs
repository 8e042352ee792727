// Stand-in for the game's web services: starts the StandIn on 127.0.0.1 at the port given
// (0 or none picks a free one) and runs until Ctrl+C or SIGTERM. The game reaches it through
// http_proxy=http://127.0.0.1:PORT.
using System;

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

            standIn.WaitForShutdown();
            return 0;
        }
    }
}
