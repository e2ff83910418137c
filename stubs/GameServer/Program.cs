// Stands in for the game's PHP server: run it on its own (port from the first argument or GAME_SERVER_PORT, default 5080;
// state file from the second argument or GAME_SERVER_STATE); it runs until Ctrl+C or SIGTERM.
using System;
using System.Threading;

namespace GameServerStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            int port = int.TryParse(portText, out int p) ? p : 5080;
            string state = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAME_SERVER_STATE");
            string url = GameServerHost.Start(port, string.IsNullOrEmpty(state) ? null : state);
            Console.WriteLine("Game server stand-in listening on " + url);
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
            done.Wait();
            GameServerHost.Stop();
            return 0;
        }
    }
}
