// The start: does the engine's part for the game's scripts. Registers the scenes and prefabs,
// loads "boot", runs frames at 60 a second and applies typed commands (see README).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    /// <summary>
    /// Starts the game with a prefs file under the local application data folder, then a background
    /// thread queues console lines while the main loop runs one engine frame per pass. A command is
    /// taken only once real time reaches the busy mark, which starts at the game's settle time and
    /// moves on by each command's reported wait. The loop ends on "quit", at end of input, or when
    /// the engine asks to quit, and then stops the game.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool fast = args.Contains("--fast");
            int port = Array.IndexOf(args, "--port");
            if (port >= 0) Game.Port = ushort.Parse(args[port + 1]);
            string prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Program", "prefs.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(prefs));
            Game.Start(prefs);

            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) lines.Add(line);
                // Marks the queue finished so the main loop ends once every queued line is taken.
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            var clock = Stopwatch.StartNew();
            long frames = 0;
            float busyUntil = Game.SettleSeconds; // the game settles before the first command
            while (true)
            {
                if (Time.realtimeSinceStartup >= busyUntil)
                {
                    if (lines.TryTake(out string line))
                    {
                        string trimmed = line.Trim();
                        if (trimmed == "quit") break;
                        Console.Write(Commands.Run(trimmed, out float wait));
                        // For example, a wait of 2 at time 10 holds the next command until 12
                        // while frames keep running.
                        busyUntil = Time.realtimeSinceStartup + wait;
                    }
                    else if (lines.IsCompleted) break;
                }
                Engine.RunFrames(1);
                if (Engine.QuitRequested) break;
                frames++;
                if (!fast)
                {
                    // Frame 120 is due at 2000 ms, so at 1950 ms it sleeps 50; when behind, it
                    // skips sleeping to catch up.
                    long due = frames * 1000 / 60 - clock.ElapsedMilliseconds;
                    if (due > 0) Thread.Sleep((int)due);
                }
            }
            Game.Stop();
            return 0;
        }
    }
}
