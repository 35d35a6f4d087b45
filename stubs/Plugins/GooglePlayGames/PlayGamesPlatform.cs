// Stand-in for Google Play Games' PlayGamesPlatform: one local player signs in; scores kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;

        public static bool DebugLogEnabled { get; set; }

        // Where saved-game blobs are kept (null = memory only).
        public static string StandInSavesFile = Path.Combine(AppContext.BaseDirectory, "playgames-saves.txt");

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            Instance.savedGamesEnabled = config.SavedGamesEnabled;
        }

        // A new start: nobody signed in, Social back on its default platform, saved games in savesFile.
        public static void StandInReset(string savesFile)
        {
            instance = null;
            Social.Active = null;
            StandInSavesFile = savesFile;
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        readonly LocalUser user;
        readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        internal bool savedGamesEnabled;

        PlayGamesPlatform()
        {
            user = new LocalUser();
            SavedGame = new SavedGameClient(this);
        }

        public ILocalUser localUser { get { return user; } }

        public SavedGameClient SavedGame { get; private set; }

        public bool IsAuthenticated() { return user.authenticated; }

        public void SignOut() { user.authenticated = false; }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                long best;
                if (!scores.TryGetValue(board, out best) || score > best) scores[board] = score;
            }
            if (callback != null) callback(ok);
        }

        public void LoadScores(string board, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            // Start, row count, collection and time span are ignored, and the result holds only
            // this player's best score, not the leaderboard rows the plugin returns.
            long best;
            bool has = scores.TryGetValue(board, out best);
            if (callback != null) callback(new LeaderboardScoreData(has ? best : (long?)null));
        }

        public void ShowLeaderboardUI() { Debug.Log("PlayGames: show all leaderboards"); }

        public void ShowLeaderboardUI(string board) { Debug.Log("PlayGames: show leaderboard " + board); }

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }

            /// <summary>
            /// Sign-in always succeeds here at once, with no account prompt or network call, unlike
            /// the plugin, where it can fail.
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                if (callback != null) callback(true);
            }
        }
    }
}
