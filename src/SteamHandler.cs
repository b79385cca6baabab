using System.Collections.Generic;

/// <summary>
/// The game's link to the Steam client: stats, leaderboards and the overlay. Leaderboard calls
/// answer on a later frame through the events.
/// </summary>
public static class SteamHandler
{
    public struct LeaderboardEntry
    {
        public string Name;
        public uint Score;
        public uint Rank;
    }

    public delegate void LeaderboardUpdatedHandler();
    public delegate void LeaderboardRetrievedHandler(List<LeaderboardEntry> entries);
    public delegate void PausedHandler(bool paused);

    /// <summary>
    /// Raised when an uploaded score has reached its leaderboard.
    /// </summary>
    public static event LeaderboardUpdatedHandler OnLeaderboardUpdated;
    public static event LeaderboardRetrievedHandler OnLeaderboardRetrieved;
    /// <summary>
    /// Raised with true when the Steam overlay opens and false when it closes.
    /// </summary>
    public static event PausedHandler OnPaused;

    static SteamHandler()
    {
        SteamManager.OnOverlayActivated += open => OnPaused?.Invoke(open);
    }

    public static void setStat(string name, float value)
    {
        if (SteamManager.Initialized)
            SteamManager.SetStat(name, value);
    }

    public static void storeStats()
    {
        if (SteamManager.Initialized)
            SteamManager.StoreStats();
    }

    public static void pushHighScore(int score, string leaderboard)
    {
        if (SteamManager.Initialized)
            SteamManager.UploadScore(leaderboard, score, ok => { if (ok) OnLeaderboardUpdated?.Invoke(); });
    }

    /// <summary>
    /// Asks for a leaderboard's entries; returns whether the request was sent. Only the friends'
    /// entries are asked for when friendsOnly is set, and the client holds no friends.
    /// </summary>
    public static bool getHighScores(string leaderboard, bool friendsOnly)
    {
        if (!SteamManager.Initialized)
            return false;
        SteamManager.DownloadScores(leaderboard, rows =>
        {
            List<LeaderboardEntry> entries = new List<LeaderboardEntry>();
            foreach (var row in rows)
            {
                if (!friendsOnly)
                    entries.Add(new LeaderboardEntry { Name = row.name, Score = (uint)row.score, Rank = (uint)row.rank });
            }
            OnLeaderboardRetrieved?.Invoke(entries);
        });
        return true;
    }
}
