/*
 * Stand-in of the game's servers: starts GameServer on 127.0.0.1 at COLORMYWORLD_SERVER_PORT
 * (default 8765) or --port N, prints one line per request and runs until Ctrl+C.
 */
using System;
using System.Threading;

namespace StandIn.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var env = Environment.GetEnvironmentVariable("COLORMYWORLD_SERVER_PORT");
            int port = string.IsNullOrEmpty(env) ? 8765 : int.Parse(env);
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
            using (var server = GameServer.Start(port))
            {
                server.Log = Console.WriteLine;
                Console.WriteLine("Stand-in server on http://127.0.0.1:" + port + "/ (Ctrl+C stops it)");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
