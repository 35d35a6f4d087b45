using System;
using BeardedManStudios.Network;
using UnityEngine;

/// <summary>
/// A player's score record in a networked match. The host spawns one counter per player with
/// Networking.Instantiate (PlayerSpawner) and owns it: name, id and rank reach everyone through a
/// buffered RPC, later ranks through NetSync. Only the host counts frags (NetworkAgent calls
/// AddScore there); reaching the frag limit ends the PVP match for everyone.
/// </summary>
public class ScoreCounter : NetworkedMonoBehavior
{
    public delegate void GameOverPVPEvent(ulong winnerId);
    public static event GameOverPVPEvent OnGameOverPVP;
    public delegate void RankChangeEvent(ulong playerId, int rank);
    public static event RankChangeEvent OnRankChange;

    // The live counters (a new array on each change, so a loop may destroy counters as it goes).
    public static ScoreCounter[] ScoreCounters = new ScoreCounter[0];
    public static int playersCount { get { return ScoreCounters.Length; } }

    public ulong playerId;
    public string playerName;
    [NetSync(NetSync.Interpolate.False)]
    public int playerRank;

    int shownRank;
    int score;

    void Awake()
    {
        ScoreCounter[] counters = new ScoreCounter[ScoreCounters.Length + 1];
        ScoreCounters.CopyTo(counters, 0);
        counters[ScoreCounters.Length] = this;
        ScoreCounters = counters;
    }

    void OnDestroy()
    {
        ScoreCounters = Array.FindAll(ScoreCounters, sc => sc != this);
    }

    // Called by the host once the counter is spawned.
    public void SetScoreCounter(ulong id, string name, int rank)
    {
        SetScoreCounterRPC(id, name, rank);
        if (Networking.PrimarySocket != null)
            RPC("SetScoreCounterRPC", NetworkReceivers.OthersBuffered, id, name, rank);
    }

    [BRPC]
    void SetScoreCounterRPC(ulong id, string name, int rank)
    {
        playerId = id;
        playerName = name;
        playerRank = rank;
        shownRank = rank;
    }

    // A frag of this player, counted on the host. The limit is the host's "FragLimit", which
    // FragCountHandler keeps in 5..50; the match ends once, when the score reaches it.
    public void AddScore()
    {
        score++;
        if (score == PlayerPrefs.GetInt("FragLimit"))
            RPC("GameOverPVPRPC", NetworkReceivers.All, playerId);
    }

    [BRPC]
    void GameOverPVPRPC(ulong winnerId)
    {
        if (OnGameOverPVP != null)
            OnGameOverPVP(winnerId);
    }

    // The host sets playerRank directly (PlayerSpawner), the others get it through NetSync.
    void Update()
    {
        if (playerRank != shownRank)
        {
            shownRank = playerRank;
            if (OnRankChange != null)
                OnRankChange(playerId, playerRank);
        }
    }

    static ScoreCounter Find(ulong id)
    {
        foreach (ScoreCounter sc in ScoreCounters)
        {
            if (sc != null && sc.playerId == id)
                return sc;
        }
        return null;
    }

    public static string GetMyName(ulong id)
    {
        ScoreCounter sc = Find(id);
        return sc != null ? sc.playerName : null;
    }

    public static int GetMyRank(ulong id)
    {
        ScoreCounter sc = Find(id);
        return sc != null ? sc.playerRank : 0;
    }
}
