// Stand-in for the game server: the console program. `dotnet run --project stubs/GameServer -- <port> [dataDir]`.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            var dataDir = args.Length > 1 ? args[1] : FindDataDir();
            using var server = Server.Start(port, dataDir);
            server.Log = Console.WriteLine;
            Console.WriteLine($"Game server stand-in on {server.Url}, data in {dataDir}. Ctrl+C stops it.");
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
        }

        /// <summary>The data folder beside the project (so edits apply at once), else the copy beside the program.</summary>
        private static string FindDataDir()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "data", "accounts.txt")))
                    return Path.Combine(dir.FullName, "data");
            return Path.Combine(AppContext.BaseDirectory, "GameServerData");
        }
    }
}
