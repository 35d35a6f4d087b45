using UnityEngine;
using System.Collections;
using UnityEngine.UI;


/* Native API
 * Common - messages like "Name1 destroyed Name2" 
 * Own Fragg - "You destroyed player"
 * Own Death - "You were destroyed by player"
 * 
 * 1 UI Text GameObject with Horizontal Layout group - leftText TankText RightText
 * Names processing names with tank class which is initiates when Tank is created (Tank.Awake()) and Tank Rank
 * Names tank class - sprite of tank, names with specific color and maybe border color - for labeling own names and own teams
 * This can be used both here and in BattlefieldOverlay project
 * TankText - previously initialized sprite
 */
public class KillMessage : MonoBehaviour
{
    public float lifeTime = 3; //separate life time for kill message
    /// <summary>
    /// Last part of lifeTime during which alpha falls from 1 to 0; with lifeTime 3 the message
    /// stays fully visible for 2.5 s.
    /// </summary>
    private float effectTime = 0.5f; //time that is last before decreasing alpha channel from 255 to 0 and destroying
    private float showEndTime; //calculates end of show time on awake, also different colors used to differentiate own and others kills, neutral server messages, where names are replaced with normal
    private CanvasGroup canvasGroup;
    public GameObject messageTextGo;

    public Text killerText;
    public Text killedText;

    public Color neutralColor;
    public Color enemyColor;
    public Color allyColor;

    void Awake()
    {
        if (messageTextGo != null)
            LocalisationManager.Initialise(messageTextGo);
    }

    public void Initialize(string killerName, string killedName, NetworkMsgVisualizer.SenderType killerNameType)
    {
        if (killerText != null)
        {
            killerText.text = killerName;
            if (killerNameType == NetworkMsgVisualizer.SenderType.Neutral)
                killerText.color = neutralColor;
            else if (killerNameType == NetworkMsgVisualizer.SenderType.Enemy)
                killerText.color = enemyColor;
            else if (killerNameType == NetworkMsgVisualizer.SenderType.Ally)
                killerText.color = allyColor;
        }
        if (killedText != null)
        {
            killedText.text = killedName;
            // The victim gets the opposite colour of the killer: an enemy killer marks the victim
            // as ally, and an ally killer marks it as enemy.
            if (killerNameType == NetworkMsgVisualizer.SenderType.Neutral)
                killedText.color = neutralColor;
            else if (killerNameType == NetworkMsgVisualizer.SenderType.Enemy)
                killedText.color = allyColor;
            else if (killerNameType == NetworkMsgVisualizer.SenderType.Ally)
                killedText.color = enemyColor;
        }

        // Starts before canvasGroup is fetched, which is fine because the alpha is first used
        // after the first yield.
        StartCoroutine(KillMessageLifeTime());
        canvasGroup = GetComponent<CanvasGroup>(); //component that controls alpha of message
    }

    /* Destroys message after some time */
    IEnumerator KillMessageLifeTime()
    {
        // Uses real time so the message fades even when Time.timeScale is zero.
        showEndTime = Time.realtimeSinceStartup + lifeTime - effectTime;
        while (Time.realtimeSinceStartup <= showEndTime)
            yield return null;
        showEndTime = Time.realtimeSinceStartup + effectTime;
        while (Time.realtimeSinceStartup <= showEndTime)
        {
            // Falls from 1 to 0 over effectTime seconds; 0.25 s before the end it is 0.5.
            canvasGroup.alpha = (showEndTime - Time.realtimeSinceStartup) / effectTime;
            yield return null;
        }

        Destroy(gameObject);
    }
    void OnDisable()
    {
        // A disabled message stops counting and is not destroyed until enabled and initialised
        // again.
        StopAllCoroutines();
    }

    public enum KillMessageType
    {
        Regular,
        MyFrag,
        MeFragged
    }
}
