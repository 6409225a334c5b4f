using System;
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
            SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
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

        public GameState State => Main.GameManager.CurrentGameState;

        public void Dispose() => EngineHost.Reset();
    }
}
