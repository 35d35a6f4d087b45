// Stand-in for Google Play Games' saved games (GooglePlayGames.BasicApi.SavedGame): blobs kept in PlayGamesPlatform.StandInSavesFile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Only Success and AuthenticationError exist here, while the plugin also reports timeout,
    /// internal and bad-input errors, so a null metadata also gives AuthenticationError.
    /// </summary>
    public enum SavedGameRequestStatus { Success, AuthenticationError }

    public enum ConflictResolutionStrategy { UseLongestPlaytime }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
        TimeSpan TotalTimePlayed { get; }
    }

    public class SavedGameMetadataUpdate
    {
        public TimeSpan? PlayedTime;
        public string Description;

        public class Builder
        {
            readonly SavedGameMetadataUpdate update = new SavedGameMetadataUpdate();

            public Builder WithUpdatedPlayedTime(TimeSpan time) { update.PlayedTime = time; return this; }

            public Builder WithUpdatedDescription(string description) { update.Description = description; return this; }

            public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate { PlayedTime = update.PlayedTime, Description = update.Description }; }
        }
    }

    public class SavedGameClient
    {
        static readonly Dictionary<string, Snapshot> memory = new Dictionary<string, Snapshot>();
        readonly PlayGamesPlatform platform;

        internal SavedGameClient(PlayGamesPlatform platform) { this.platform = platform; }

        /// <summary>
        /// Data source and conflict strategy are ignored: snapshots live in a local file, or in
        /// process memory when the path is null, not on Google Play's servers.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy strategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!Ready()) { callback(SavedGameRequestStatus.AuthenticationError, null); return; }
            Snapshot s;
            if (!Load().TryGetValue(filename, out s)) s = new Snapshot { Filename = filename, Data = new byte[0] };
            callback(SavedGameRequestStatus.Success, s);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> callback)
        {
            if (!Ready() || metadata == null) { callback(SavedGameRequestStatus.AuthenticationError, null); return; }
            Snapshot s;
            callback(SavedGameRequestStatus.Success, Load().TryGetValue(metadata.Filename, out s) ? (byte[])s.Data.Clone() : new byte[0]);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate update, byte[] data,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!Ready() || metadata == null) { callback(SavedGameRequestStatus.AuthenticationError, null); return; }
            var all = Load();
            var s = new Snapshot
            {
                Filename = metadata.Filename,
                Description = update.Description ?? ((Snapshot)metadata).Description,
                TotalTimePlayed = update.PlayedTime ?? metadata.TotalTimePlayed,
                Data = data == null ? new byte[0] : (byte[])data.Clone()
            };
            all[s.Filename] = s;
            Store(all);
            callback(SavedGameRequestStatus.Success, s);
        }

        public void Delete(ISavedGameMetadata metadata)
        {
            if (!Ready() || metadata == null) return;
            var all = Load();
            if (all.Remove(metadata.Filename)) Store(all);
        }

        bool Ready()
        {
            if (!platform.savedGamesEnabled) UnityEngine.Debug.LogError("PlayGames: saved games are not enabled in the configuration");
            return platform.savedGamesEnabled && platform.IsAuthenticated();
        }

        static Dictionary<string, Snapshot> Load()
        {
            string path = PlayGamesPlatform.StandInSavesFile;
            if (path == null) return memory;
            var all = new Dictionary<string, Snapshot>();
            if (!File.Exists(path)) return all;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] f = line.Split('\t');
                if (f.Length != 4) continue;
                all[f[0]] = new Snapshot
                {
                    Filename = f[0],
                    TotalTimePlayed = TimeSpan.FromTicks(long.Parse(f[1])),
                    Description = Encoding.UTF8.GetString(Convert.FromBase64String(f[2])),
                    Data = Convert.FromBase64String(f[3])
                };
            }
            return all;
        }

        static void Store(Dictionary<string, Snapshot> all)
        {
            string path = PlayGamesPlatform.StandInSavesFile;
            if (path == null) return;
            var lines = new List<string>();
            foreach (Snapshot s in all.Values)
                lines.Add(s.Filename + "\t" + s.TotalTimePlayed.Ticks + "\t" + Convert.ToBase64String(Encoding.UTF8.GetBytes(s.Description ?? ""))
                    + "\t" + Convert.ToBase64String(s.Data));
            File.WriteAllLines(path, lines);
        }

        class Snapshot : ISavedGameMetadata
        {
            public string Filename { get; set; }
            public string Description { get; set; }
            public TimeSpan TotalTimePlayed { get; set; }
            public byte[] Data;
        }
    }
}
