using System;
using System.IO;

namespace Start
{
    /// <summary>
    /// `dotnet run --project start`: loads the scene, runs its frames and reads one command a line
    /// from standard input (wait S, look, press NAME [N], select NAME [N], set NAME VALUE, interact, click, menu, submit, cancel,
    /// keys TEXT, quit) until the input ends or the game quits.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")))
                Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Directory.GetCurrentDirectory(), "persistent"));
            // The game's in-game console takes Console.Out for itself; the player's screen keeps this one.
            var output = Console.Out;
            var host = new GameHost().Start();
            host.Wait(GameHost.FrameTime);
            string line;
            while (!host.Quit && (line = Console.ReadLine()) != null)
            {
                output.WriteLine("> " + line);
                output.Write(host.Run(line));
                output.Flush();
            }
        }
    }
}
