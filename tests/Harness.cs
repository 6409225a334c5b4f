using System;
using System.Diagnostics;
using System.IO;
using Start;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Builds the scene through the start's own code in a fresh persistent-data folder and drives
    /// it with the start's commands.
    /// </summary>
    public sealed class Harness : IDisposable
    {
        public GameHost Host { get; }
        public string SaveFolder { get; }

        public Harness(int seed = 1, string saveFolder = null, [System.Runtime.CompilerServices.CallerFilePath] string source = "")
        {
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetDirectoryName(source), "..", "data"));
            SaveFolder = saveFolder ?? NewSaveFolder();
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", SaveFolder);
            UnityEngine.Random.InitState(seed);
            Host = new GameHost().Start();
            Host.Wait(GameHost.FrameTime);
        }

        /// <summary>
        /// Runs the commands, one a line, and returns what the last one printed.
        /// </summary>
        public string Run(params string[] commands)
        {
            string output = "";
            foreach (var command in commands) output = Host.Run(command);
            return output;
        }

        /// <summary>
        /// A fresh persistent-data folder, not made yet.
        /// </summary>
        public static string NewSaveFolder() => Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs the built start in its own process, as the player does, in a fresh persistent-data
        /// folder, from the folder that holds the data, with the commands on its standard input;
        /// returns all that it and the programs it starts printed.
        /// </summary>
        public static string Play(out string saveFolder, params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Start.dll"))
                { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = Path.GetDirectoryName(Application.dataPath) };
            saveFolder = NewSaveFolder();
            start.Environment["PERSISTENT_DATA_PATH"] = saveFolder;
            using var process = Process.Start(start);
            process.StandardInput.Write(string.Join("\n", commands) + "\n");
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        public GameState State => Main.GameManager.CurrentGameState;

        public void Dispose() => EngineHost.Reset();
    }
}
