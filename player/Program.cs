using System;
using UnityEngine;

namespace Player
{
    /// The start: dotnet run --project player -- SCENE [LEVEL], then one command a line on standard input.
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: dotnet run --project player -- SCENE [LEVEL]   (scenes: " + string.Join(", ", Scenes.Names) + ")");
                return 2;
            }
            Scenes.RegisterAll();
            if (args.Length > 1) Scenes.Level = int.Parse(args[1]);
            var commands = new Commands(Console.Out);
            commands.Run("scene " + args[0]);
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
                if (!commands.Run(line)) break;
            return 0;
        }
    }
}
