/*
 * Holds the targeting data for one character and counts characters through static helpers over
 * CharacterStats.searhableCharacters. SetSearchableCharacter copies identity, team and power
 * values in and derives the bonus and kamikadze flags. The static methods scan the shared list,
 * skip null entries and total the matches by team or player id. ScoreElement is a plain holder for
 * a score row's object and its two texts.
 */
using UnityEngine;

public class ScoreElement
{
    public GameObject scoreElement;
    public UnityEngine.UI.Text playerText;
    public UnityEngine.UI.Text scoreText;

    public ScoreElement (GameObject newScoreElement, UnityEngine.UI.Text newPlayerText, UnityEngine.UI.Text newScoreText)
    {
        scoreElement = newScoreElement;
        playerText = newPlayerText;
        scoreText = newScoreText;
    }
}

public class SearchableCharacter : MonoBehaviour
{
	public Transform scTransform;
	public int scPower;
	public ulong scTeamId;
	public ulong scPlayerId;
	public bool scIsPlayer;
    public bool isInvisible;
    public bool scIsBase;
    public bool scIsBoss;
    public bool scIsBonus;
    public bool scIsKamikadze;
    public int scActorId;

    private RadarArrow2 scRadarArrow;
    public CharacterStats csCharacterStats;

    // Static fields
    private static int counter;
    /// <summary>
    /// Like counter, these are scratch values shared by the static methods. Each call resets them
    /// before its loop, so they carry no meaning between calls.
    /// </summary>
    private static int power;
    private static int maxCount;
    private static SearchableCharacter sc;

    public void  SetSearchableCharacter (Transform newTransform, int newPower, int _actorId, ulong newTeamId, ulong newPlayerId, bool newIsPlayer, bool newIsBase, bool newIsBoss, CharacterStats newCs)
    {
        scPower = newPower;
        scTransform = newTransform;
        scTeamId = newTeamId;
        scPlayerId = newPlayerId;
        scIsPlayer = newIsPlayer;
        scIsBase = newIsBase;
        scIsBoss = newIsBoss;
        csCharacterStats = newCs;
        scActorId = _actorId;

        // Both derived flags are only ever set to true, never cleared, so calling this again on
        // the same instance keeps any earlier true value. Team id 999 marks a bonus.
        if (scTeamId == 999)
        {
            scIsBonus = true;
        }

        // Example: power 0 with newIsBase false marks a kamikadze, but a base with power 0 is not
        // marked.
        if (scPower == 0 && !scIsBase)
        {
            scIsKamikadze = true;
        }
    }

    public bool IsInvisible
    {
        get{return isInvisible;}
        set{isInvisible = value;}
    }

    public RadarArrow2 ScRadarArrow
    {
        get{return scRadarArrow;}
        set{scRadarArrow = value;}
    }

    public static int CountSearchableCharacters (ulong id, bool byTeam)
    {
        counter = 0;
        maxCount = CharacterStats.searhableCharacters.Count;

        // Example: team 1 entries with powers 3, 0 and 5 give a count of 2 here and a power total
        // of 8 in CountSearchableCharactersPower.
        for (int a = 0; a < maxCount; a++) {
            sc = CharacterStats.searhableCharacters [a];

            if (sc == null) {
                continue;
            }

            // Zero-power entries are not counted. The power total needs no such skip because they
            // add nothing to the sum.
            if (sc.scPower == 0) {
                continue;
            }

            // We want to count based on team
            if (byTeam) {
                if (sc.scTeamId == id) {
                    counter++;
                }
            }
            else {    // Or based on player
                if (sc.scPlayerId == id) {
                    counter++;
                }
            }
        }

        return counter;
    }

    public static int CountSearchableCharactersPower (ulong id, bool byTeam)
    {
        power = 0;
        maxCount = CharacterStats.searhableCharacters.Count;

        for (int a = 0; a < maxCount; a++) {
            sc = CharacterStats.searhableCharacters [a];
            
            if (sc == null) {
                continue;
            }

            // We want to count based on team
            if (byTeam) {
                if (sc.scTeamId == id) {
                    power += sc.scPower;
                }
            }
            else {    // Or based on player
                if (sc.scPlayerId == id) {
                    power += sc.scPower;
                }
            }
        }

        return power;
    }

    public static int CountPlayers ()
    {
        counter = 0;
        maxCount = CharacterStats.searhableCharacters.Count;

        for (int a = 0; a < maxCount; a++) {
            sc = CharacterStats.searhableCharacters [a];

            if (sc == null) {
                continue;
            }

            // Counts every non-null player entry, whatever its power or team.
            if (sc.scIsPlayer) {
                counter++;
            }
        }

        return counter;
    }

}
