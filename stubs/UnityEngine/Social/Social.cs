// Stand-in for UnityEngine.Social and the UnityEngine.SocialPlatforms interfaces; the default platform is never signed in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        long value { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get { return active ?? (active = new LocalPlatform()); }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }

        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }

        class LocalPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser { get { return this; } }
            public bool authenticated { get { return false; } }
            /// <summary>
            /// Sign-in always fails here; Unity's own local platform marks its local user signed in
            /// and reports success.
            /// </summary>
            public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
            public void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }
            public void ShowLeaderboardUI() { Debug.Log("Social: no platform, leaderboard UI not shown"); }
        }
    }
}
