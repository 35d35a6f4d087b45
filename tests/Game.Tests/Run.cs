// Starts the game as the host does, with fresh PlayerPrefs, and drives it by the host's commands.
using System;
using System.IO;
using System.Linq;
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

        public static string[] Errors() => Engine.Log.Where(l => l.StartsWith("ERROR")).ToArray();
    }
}
