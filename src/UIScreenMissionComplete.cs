/*
 * The mission-complete screen; on activation it shows the game manager's unlock bonus as text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreenMissionComplete : UIScreen
{
    public Text unlockBonusText;

    private GameManager gameManager;

    protected override void ActionsOnActivation()
    {
        gameManager = ObjectFinder.GetGameManager();

        unlockBonusText.text = gameManager.UnlockBonus.ToString();
    }

    protected override void ActionsOnDeactivation()
    {
    }

    protected void Awake()
    {
        base.Awake();
        // Runs after base.Awake; here OnShowChild has an empty body.
        OnShowChild(this.transform);
    }

    private void OnShowChild(Transform parent)
    {

    }
}
