// Stands in for the game server: starts it on localhost, on port 8000 (the game's "local" environment) or the port
// given as the first argument, and keeps it running until Ctrl+C.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : Server.DefaultPort;
            using (var server = new Server(port))
            {
                server.Log = Console.WriteLine;
                Console.WriteLine("Game server stand-in listening on localhost:" + server.Port + " (Ctrl+C stops it)");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.Wait();
            }
            return 0;
        }
    }
}
