/*
 * The level-list screen. Each time it opens, it passes the manager's current game mode to every
 * level button and shows the one banner that matches that mode.
 */
using UnityEngine;

public class UIScreenLevelsList : UIScreen {

    // Assault DM COOP Single
    public GameObject singleplayerModeBannerPanel;
    public GameObject multiplayerModeAssaultBannerPanel;
    public GameObject multiplayerModeCoopBannerPanel;
    public GameObject multiplayerModeDmBannerPanel;

    /// <summary>
    /// Filled in FindComponents, including buttons under inactive children, so buttons hidden at
    /// start still receive the mode.
    /// </summary>
    private LevelButton[] levelButtons;

    protected override void ActionsOnActivation()
    {
        PrepareLevelList();
    }

    protected override void ActionsOnDeactivation()
    {
    }

    protected void PrepareLevelList()
    {
        // uiManager comes from UIScreen.FindComponents: the game manager if present, otherwise the
        // menu manager.
        string mode = uiManager.GameMode;

        foreach (LevelButton lb in levelButtons)
        {
            lb.GameMode = mode;
        }

        // All four banners are cleared first so that exactly one is visible after the switch.
        singleplayerModeBannerPanel.SetActive(false);
        multiplayerModeAssaultBannerPanel.SetActive(false);
        multiplayerModeCoopBannerPanel.SetActive(false);
        multiplayerModeDmBannerPanel.SetActive(false);

        switch (mode)
        {
            case ("single"):
                {
                    singleplayerModeBannerPanel.SetActive(true);
                    break;
                }
            case ("PVE"):
                {
                    multiplayerModeCoopBannerPanel.SetActive(true);
                    break;
                }
            case ("PVP"):
                {
                    multiplayerModeDmBannerPanel.SetActive(true);
                    break;
                }
            case ("Assault"):
                {
                    multiplayerModeAssaultBannerPanel.SetActive(true);
                    break;
                }
            // A null or unrecognised mode falls back to the single-player banner. For example,
            // "PVE" shows the co-op banner, while "" shows the single-player one.
            default:
                {
                    singleplayerModeBannerPanel.SetActive(true);
                    break;
                }
        }
    }

    protected override void FindComponents()
    {
        base.FindComponents();

        levelButtons = GetComponentsInChildren<LevelButton>(true);
    }
}
