using UnityEngine;

/// <summary>
/// The kill feed of a networked match. Sits on the feed's container (a layout group): each kill
/// adds a KillMessage row under it, which fades and destroys itself. Names come from the players'
/// ScoreCounters.
/// </summary>
public class NetworkMsgVisualizer : MonoBehaviour
{
    public enum SenderType { Neutral, Enemy, Ally }

    public GameObject killMessagePrefab;
    // Shown for an id with no ScoreCounter, such as the AI team.
    public string neutralName = "AI";

    static NetworkMsgVisualizer instance;

    void Awake()
    {
        instance = this;
    }

    // teamId is the killed unit's team, which in PVP is its player id.
    public static void ShowKillMessage(ulong killerId, ulong teamId, KillMessage.KillMessageType type)
    {
        if (instance == null)
            instance = FindObjectOfType<NetworkMsgVisualizer>();
        if (instance == null || instance.killMessagePrefab == null)
            return;

        GameObject row = Instantiate(instance.killMessagePrefab, instance.transform);
        row.GetComponent<KillMessage>().Initialize(instance.GetName(killerId), instance.GetName(teamId), GetSenderType(killerId, type));
    }

    string GetName(ulong id)
    {
        string playerName = ScoreCounter.GetMyName(id);
        return string.IsNullOrEmpty(playerName) ? neutralName : playerName;
    }

    // My own frag is an ally's; otherwise the killer's team decides: the AI team is neutral, the
    // local player's team ally, any other enemy.
    static SenderType GetSenderType(ulong killerId, KillMessage.KillMessageType type)
    {
        if (type == KillMessage.KillMessageType.MyFrag)
            return SenderType.Ally;

        ulong killerTeam = killerId;
        foreach (SearchableCharacter sc in CharacterStats.searhableCharacters)
        {
            if (sc != null && sc.scIsPlayer && sc.scPlayerId == killerId)
            {
                killerTeam = sc.scTeamId;
                break;
            }
        }

        if (killerTeam == GameSettings.NEUTRAL_TEAM_ID)
            return SenderType.Neutral;
        return killerTeam == PlayerSpawner.TeamId ? SenderType.Ally : SenderType.Enemy;
    }
}
