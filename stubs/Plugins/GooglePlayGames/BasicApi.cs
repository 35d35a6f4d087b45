// Stand-in for Google Play Games' GooglePlayGames.BasicApi types (configuration, leaderboard queries).
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public bool SavedGamesEnabled;

        public class Builder
        {
            bool savedGames;

            public Builder EnableSavedGames() { savedGames = true; return this; }

            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration { SavedGamesEnabled = savedGames }; }
        }
    }

    public enum DataSource { ReadCacheOrNetwork }

    public enum LeaderboardStart { PlayerCentered }

    public enum LeaderboardCollection { Public }

    public enum LeaderboardTimeSpan { AllTime }

    /// <summary>
    /// Unlike the plugin's class, which also carries a status and rows of scores, this holds only
    /// the player's score.
    /// </summary>
    public class LeaderboardScoreData
    {
        // No score of the player on the board: PlayerScore is null.
        public LeaderboardScoreData(long? playerScore) { PlayerScore = playerScore.HasValue ? new Score(playerScore.Value) : null; }

        public IScore PlayerScore { get; private set; }

        class Score : IScore
        {
            public Score(long v) { value = v; }
            public long value { get; private set; }
        }
    }
}
