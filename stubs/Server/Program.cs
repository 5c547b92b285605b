// Stand-in for the game's support and level servers: starts LoopbackServer on 127.0.0.1, or writes
// support's reply to a device into the data file.
//   Server [PORT]                   serve (default port 8099)
//   Server reply AID TEXT [REWARD]  support's reply to device AID, e.g. reward r1*c100*l5*n1
// The data file is server.json in the folder that the setting GAME_SERVER_DATA names (default: serverdata).
using System;
using System.IO;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string dataFile = Path.Combine(Environment.GetEnvironmentVariable("GAME_SERVER_DATA") ?? "serverdata", "server.json");
            if (args.Length >= 3 && args[0] == "reply")
            {
                LoopbackServer.WriteReply(dataFile, args[1], args[2], args.Length > 3 ? args[3] : "");
                Console.WriteLine("reply written for " + args[1] + " in " + Path.GetFullPath(dataFile));
                return;
            }
            int port = args.Length > 0 ? int.Parse(args[0]) : 8099;
            new LoopbackServer().Start(port, dataFile);
            Console.WriteLine("listening on http://127.0.0.1:" + port + "/, data file " + Path.GetFullPath(dataFile));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
