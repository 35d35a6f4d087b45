/*
 * The game-over screen. On activation it reads the result from the game manager, reports it back,
 * and shows the winner or loser panel, the reward and the restart button to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreenGameOver : UIScreen
{

    public GameObject winnerPanel;
    public GameObject looserPanel;
    public GameObject restartButton;

    public GameObject rewardGroup;
    public Text rewardText;

    private GameManager gameManager;
    private bool win;

    protected override void ActionsOnActivation()
    {
        gameManager = ObjectFinder.GetGameManager();

        // The same Win value drives both GameOverHandler and the panel choice below.
        win = gameManager.Win;
        gameManager.GameOverHandler(win);

        winnerPanel.SetActive(win);
        looserPanel.SetActive(!win);

        int reward = gameManager.GetReward();
        // A reward of zero or less hides the whole reward group instead of showing a number.
        if (reward > 0)
        {
            rewardGroup.SetActive(true);
            rewardText.text = reward.ToString();
        } else
        {
            rewardGroup.SetActive(false);
        }

        restartButton.SetActive(gameManager.GetRestartButtonStatus());
    }

    protected override void ActionsOnDeactivation()
    {
    }

    /// <summary>
    /// Hides UIScreen.Awake; Unity calls this one, so base.Awake keeps FindComponents running.
    /// </summary>
    protected void Awake()
    {
        base.Awake();

        // The paths are relative to this screen's transform; both buttons start hidden every time
        // the screen is created.
        transform.Find("AdaptivePanel/ButtonsGroup/btnShare").gameObject.SetActive(false);
        transform.Find("AdaptivePanel/ButtonsGroup/btnLeaderboard").gameObject.SetActive(false);
    }

    /// <summary>
    /// Walks the hierarchy depth-first and logs each child's name next to its parent's name.
    /// </summary>
    private void OnShowChild(Transform parent)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Debug.Log("父对象的名字是" + parent.name + "子对象的名字是" + parent.GetChild(i).name);
            OnShowChild(parent.GetChild(i));
        }
    }
}
