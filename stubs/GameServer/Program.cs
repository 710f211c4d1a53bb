// Stands in for the game's servers: starts the stand-in on 127.0.0.1 and runs until killed.
// dotnet run --project stubs/GameServer -- --port 5123 [--match-size N] [--user <phone> <password> <name>]...
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 5123;
            for (int i = 0; i < args.Length; i++)
                if (args[i] == "--port")
                    port = int.Parse(args[++i]);
            using StandInServer server = StandInServer.Start(port);
            lock (server.State)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] == "--match-size")
                        server.State.MatchSize = int.Parse(args[++i]);
                    if (args[i] == "--user" && i + 3 < args.Length)
                    {
                        User u = server.State.AddUser(args[i + 1], args[i + 2], args[i + 3]);
                        Console.WriteLine("user " + u.Id + " " + u.Username);
                        i += 3;
                    }
                }
            }
            Console.WriteLine("GameServer listening on " + server.Host);
            ManualResetEventSlim stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.Wait();
        }
    }
}
