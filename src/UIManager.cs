using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base manager for a menu or game UI; subclasses call FindComponents before any screen change.
/// </summary>
public class UIManager : MonoBehaviour
{
    public AudioSource clickSource;

    /// <summary>
    /// Name of the first screen to display in the Inspector.
    /// </summary>
    public UIScreen.UIScreenType defaultScreen;

    /// <summary>
    /// Array with all UIScreens.
    /// </summary>
    protected UIScreen[] uiScreens;

    protected UIScreen activeUiScreen;

    protected UIScreen activeUiScreenTemp;

    /// <summary>
    /// Screen to go after back button pressed.
    /// </summary>
    protected UIScreen.UIScreenType previousScreen;

    protected string gameMode;

    protected bool escapeCooldown;

    protected List<UISingleScreenBase> singleScreens = new List<UISingleScreenBase>();
    public string GameMode
    {
        get
        {
            return gameMode;
        }

        set
        {
            gameMode = value;
        }
    }

    /// <summary>
    /// Public method for moving between screens
    /// targetScreen - Type of screen to move to
    /// IMPORTANT! Only one screen of each type can exist in one project (if you need, you can extend the enum type
    /// </summary>
    public virtual void ChangeMode(UIScreen.UIScreenType targetScreen)
    {
        // Switching to the screen already shown does nothing, and previousScreen stays as it was.
        if (activeUiScreen != null && targetScreen == activeUiScreen.screenType)
        {
            return;
        }

        // getting previous screen proper type
        if (targetScreen == UIScreen.UIScreenType.Previous)
        {
            // previousScreen is not updated on a back move, so pressing back twice lands on the
            // same screen and then falls through to the default.
            targetScreen = previousScreen;

            // This dereferences activeUiScreen, so Previous must not be the first request.
            if (previousScreen == activeUiScreen.screenType)
            {
                ChangeMode(defaultScreen);
                return;
            }
        }
        else if (activeUiScreen != null)
        {
            // remember previous screen (for "back" button)
            previousScreen = activeUiScreen.screenType;
        } else
        {
            previousScreen = defaultScreen;
        }

        //Finding screen to activate
        for (int i = 0; i < uiScreens.Length; i++)
        {
            // activeUiScreen changes only when a screen has targetScreen.
            if (uiScreens[i].screenType == targetScreen)
            {
                activeUiScreen = uiScreens[i];

                // Overlay screens leave the others shown; any other screen hides every screen
                // except itself.
                if (!activeUiScreen.overlayScreen)
                {
                    for (int j = 0; j < uiScreens.Length; j++)
                    {
                        if (uiScreens[j] != activeUiScreen)
                        {
                            uiScreens[j].DeactivateScreen();
                        }
                    }
                }

                activeUiScreen.ActivateScreen();

                if (activeUiScreen.defaultAfterActivation)
                {
                    // Makes this screen the one that GoToDefaultScreen and a dead-end back move
                    // return to.
                    defaultScreen = activeUiScreen.screenType;
                }

                return;
            }
        }
    }


    /// <summary>
    /// Go to first screen from the array
    /// </summary>
    public void GoToDefaultScreen()
    {
        ChangeMode(defaultScreen);
    }

    /// <summary>
    /// Deactivates the screen of the given type
    /// targetScreen - Screen which should be hidden
    /// </summary>
    public virtual void DeactivateScreen(UIScreen.UIScreenType targetScreen)
    {
        // Unlike ChangeMode, this leaves activeUiScreen and previousScreen untouched.
        for (int i = 0; i < uiScreens.Length; i++)
        {
            activeUiScreenTemp = uiScreens[i];
            if (activeUiScreenTemp.screenType == targetScreen)
            {
                activeUiScreenTemp.DeactivateScreen();
                return;
            }
        }
    }

    /// <summary>
    /// Activates screen by targetScreen
    /// </summary>
    public virtual void ActivateScreen(UIScreen.UIScreenType targetScreen)
    {
        for (int i = 0; i < uiScreens.Length; i++)
        {
            activeUiScreenTemp = uiScreens[i];
            if (activeUiScreenTemp.screenType == targetScreen)
            {
                activeUiScreenTemp.ActivateScreen();
                return;
            }
        }
    }

    /// <summary>
    /// Uses real time so the 0.5 s cooldown still runs out while timeScale is near zero during
    /// pause.
    /// </summary>
    protected IEnumerator EscapeCooldownCor()
    {
        float cooldownShowTime = Time.realtimeSinceStartup + 0.5f;
        escapeCooldown = true;
        while (Time.realtimeSinceStartup <= cooldownShowTime)
        {
            yield return null;
        }
        escapeCooldown = false;
    }

    public virtual void ShowLeaderboard()
    {
    }

    /// <summary>
    /// Single screens form a stack; the last one added is the one CloseLastSingleScreen closes.
    /// </summary>
    public void AddToActiveSingleScreens(UISingleScreenBase _singleScreen, bool _add)
    {
        if (_add)
        {
            singleScreens.Add(_singleScreen);
        }
        else
        {
            singleScreens.Remove(_singleScreen);
        }
    }

    protected void CloseLastSingleScreen()
    {
        int count = singleScreens.Count;
        if (count > 0)
        {
            singleScreens[count - 1].DeactivateScreen();
        }
    }

    public string getLeaderboard()
    {
        // Scenes other than game_level0 to game_level9 get the default board.
        switch (SceneManager.GetActiveScene().name)
        {
            case "game_level0":
                return "LEADERBOARD_ID_LEVEL0";

            case "game_level1":
                return "LEADERBOARD_ID_LEVEL1";

            case "game_level2":
                return "LEADERBOARD_ID_LEVEL2";

            case "game_level3":
                return "LEADERBOARD_ID_LEVEL3";

            case "game_level4":
                return "LEADERBOARD_ID_LEVEL4";

            case "game_level5":
                return "LEADERBOARD_ID_LEVEL5";

            case "game_level6":
                return "LEADERBOARD_ID_LEVEL6";

            case "game_level7":
                return "LEADERBOARD_ID_LEVEL7";

            case "game_level8":
                return "LEADERBOARD_ID_LEVEL8";

            case "game_level9":
                return "LEADERBOARD_ID_LEVEL9";
        }
            return "LEADERBOARD_ID_DEFAULT";
    }

    public void clickPlay()
    {
        if (SettingsManager.enableClicks)
        {
            if (clickSource != null)
            {
                clickSource.Play();
            }
        }
    }

    public virtual void ShowSignInButton(bool show) { }
    public virtual void HideGPButtons() { }

    /// <summary>
    /// Initialisation of components
    /// </summary>
    protected virtual void FindComponents()
    {
        // Includes inactive children, so screens hidden at start are still found.
        uiScreens = transform.GetComponentsInChildren<UIScreen>(true);
    }
}
