// Starts the game as the host does, with fresh PlayerPrefs, and drives it by the host's commands.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class Run
    {
        static string prefsFile;

        // A start with fresh PlayerPrefs, or a restart on the prefs file of an earlier start.
        public static string Start(string prefs = null)
        {
            prefsFile = prefs ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
            Restart();
            return prefsFile;
        }

        // Quits the game that runs (its objects unsubscribe from the game's static events, as on a
        // quit) and starts again on the same PlayerPrefs file.
        public static void Restart()
        {
            Host.Game.Stop();
            Host.Game.Start(prefsFile);
            Engine.RunSeconds(Host.Game.SettleSeconds);
        }

        // Applies a host command and lets the game run as the host would after it.
        public static string Do(string line)
        {
            string output = Commands.Run(line, out float wait);
            Engine.RunSeconds(wait);
            return output;
        }

        public static string[] Screens() =>
            Commands.Show().Split('\n').First(l => l.StartsWith("screens: ")).Substring(9)
                .Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries);

        // Runs frames at the host's pace until done() holds or the seconds pass, for what another
        // thread or process answers.
        public static bool Until(Func<bool> done, float seconds = 30)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                if (clock.Elapsed.TotalSeconds > seconds) return false;
                Engine.RunFrames(1);
                Thread.Sleep(16);
            }
            return true;
        }

        public static bool Logged(string line) { lock (Engine.Log) return Engine.Log.Contains(line); }

        // A port no one listens on now, for a match of this test alone.
        public static ushort FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            ushort port = (ushort)((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // What the Text at the scene path shows.
        public static string Text(string path) => Commands.At(path).GetComponent<UnityEngine.UI.Text>().text;

        public static string[] Errors() => Engine.Log.Where(l => l.StartsWith("ERROR")).ToArray();
    }
}
