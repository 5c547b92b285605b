/*
 * Gives every test a fresh engine, a private PlayerPrefs folder deleted on dispose, and a captured
 * log that tests search for panel, ad and builder output.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// Each test starts with a fresh engine, its own PlayerPrefs folder and the player's scenes.
    public abstract class GameTest : IDisposable
    {
        /// <summary>
        /// Receives both the engine's log lines and the command runner's output.
        /// </summary>
        protected readonly StringWriter Output = new StringWriter();
        protected readonly Player.Commands Commands;
        /// <summary>
        /// A unique temp folder per instance, so saved keys do not carry over between tests.
        /// </summary>
        readonly string prefs = Path.Combine(Path.GetTempPath(), "game-prefs-" + Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            // The engine and PlayerPrefs settings are static, which is why the assembly runs tests
            // one at a time.
            Engine.Reset();
            Engine.LogHandler = line => Output.WriteLine(line);
            PlayerPrefs.Folder = prefs;
            Application.dataPath = Path.Combine(Root(), "Assets");
            Common.GAME_MODE = Common.EGAME_MODE.NORMAL;
            Player.Scenes.Level = null;
            Player.Scenes.Game = ProjectSelector.GameType.BubbleShooter;
            Player.Scenes.RegisterAll();
            Commands = new Player.Commands(Output);
        }

        static string Root([CallerFilePath] string file = "") => Path.GetDirectoryName(Path.GetDirectoryName(file));

        /// Runs typed commands as the player reads them.
        protected void Play(params string[] lines) { foreach (var l in lines) Commands.Run(l); }

        public void Dispose()
        {
            // The recursive delete removes whatever the test saved.
            if (Directory.Exists(prefs)) Directory.Delete(prefs, true);
        }
    }
}
