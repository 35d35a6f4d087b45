// A second peer for multiplayer tests: the built host as a child process, with its own prefs
// folder and port, driven by typed commands on its standard input.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Game.Tests
{
    /// <summary>
    /// Runs the built host under `dotnet` with the given port, pointing XDG_DATA_HOME at a fresh
    /// temporary folder so its saved data stays apart from other peers. Its output lines collect in
    /// a shared buffer, Do writes commands to its input, and Dispose stops it, waits, then deletes
    /// the folder.
    /// </summary>
    public sealed class Peer : IDisposable
    {
        readonly Process process;
        readonly string data = Path.Combine(Path.GetTempPath(), "peer-" + Guid.NewGuid().ToString("N"));
        readonly StringBuilder output = new StringBuilder();

        public Peer(ushort port)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
            start.ArgumentList.Add("--port");
            start.ArgumentList.Add(port.ToString());
            start.Environment["XDG_DATA_HOME"] = data;
            process = Process.Start(start);
            // The handler runs off the test thread, hence the lock that Output also takes; at end
            // of stream Data is null and only a newline is added.
            process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
        }

        public string Output { get { lock (output) return output.ToString(); } }

        public bool Exited => process.HasExited;

        public void Do(string line) => process.StandardInput.WriteLine(line);

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            // Waiting before the delete keeps the folder from being removed while the host still
            // uses it.
            process.WaitForExit();
            process.Dispose();
            if (Directory.Exists(data)) Directory.Delete(data, true);
        }
    }
}
