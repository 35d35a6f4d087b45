/*
 * Base screen for the UI managers: each screen fades its CanvasGroup in or out and shows or hides
 * either its whole GameObject or only its Canvas. Awake runs FindComponents, which caches
 * components, finds the game manager or else the menu manager, and queues a hide for the next
 * frame. ActivateScreen and DeactivateScreen each do nothing when the screen is already in the
 * requested state. Otherwise they run the subclass hook and restart the fade coroutine. Subclasses
 * add their behaviour through ActionsOnActivation, ActionsOnDeactivation and FindComponents.
 */
using UnityEngine;
using System.Collections;

// General class handling switching UIScreens
[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(CanvasGroup))]
public class UIScreen : MonoBehaviour
{
    // Type to recognize UIScreens in scripts on buttons
    public enum UIScreenType
    {
        Empty = 0,
        Previous = 1,

        GameMainUI = 2,
        GameLobbyUI = 3,
        GamePauseUI = 4,
        GameRespawnUIPVE = 5,
        GameTutorialUI = 6,
        GameGetCrystalsUI = 7,
        GameGetCrystalsAdUI = 8,
        GameNoAdUI = 9,
        GameOrbitalSupportUI = 10,
        GameLoginUI = 11,
        GameRespawnUI = 12,
        GameOverUI = 13,
        GameMissionCompleteUI = 14,

        Empty2 = 15,
        Empty3 = 16,
        Empty4 = 17,
        Empty5 = 18,

        MenuMainUI = 19,
        MenuLevelSelectUI = 20,
        MenuLevelSelectUIMp = 21,
        MenuArmoryUI = 22,
        MenuSupportUI = 23,
        MenuNoAdUI = 24,
        MenuMultiplayerUI = 25,
        MenuGetCrystalsUI = 26,
        MenuLoginUI = 27,
        MenuSettingsUI = 28,
    }

    public UIScreenType screenType; // has to be different for every screen!!!

    public bool overlayScreen; //overlay doesn't clear parent ui screen
    public bool disableOnlyCanvas; //instead of gameobject

    /// <summary>
    /// When true, UIManager.ChangeMode makes this screen its default target after activating it.
    /// </summary>
    public bool defaultAfterActivation;

    protected UIScreenType previousScreenType;

    public float activateAnimTime = 0.2f;
    public float deactivateAnimTime = 0.2f;


    /// <summary>
    /// The interactable value set on the CanvasGroup in the editor. The fade-out turns interaction
    /// off, and the fade-in gives this value back.
    /// </summary>
    private bool startInteractable;

    /// <summary>
    /// Applied to Time.timeScale on activation only when there is no primary network socket; for
    /// example, 0 would freeze gameplay behind this screen.
    /// </summary>
    public float forcedTimeScale = 1.0f;

    /// <summary>
    /// Starts false: until a manager activates the screen, the delayed disable hides it.
    /// </summary>
    [SerializeField]
    private bool screenActivated = false;
    public bool ScreenActivated
    {
        get { return screenActivated; }
    }


    protected CanvasGroup canvasGroup;
    protected Canvas canvas;
    protected GameObject screenGameObject;

    protected UIManager uiManager;


    protected void Awake()
    {
        FindComponents();
    }

    public virtual void ActivateScreen()
    {
        if (screenActivated)
        {
            return;
        }

        screenActivated = true;
        // With no primary socket, the screen's own time scale is used; otherwise time is forced
        // back to normal speed whatever forcedTimeScale says.
        if (BeardedManStudios.Network.Networking.PrimarySocket == null)
        {
            Time.timeScale = forcedTimeScale;
        } else
        {
            Time.timeScale = 1f;
        }

        // Runs after the time scale is set, so a subclass hook can override it (UIScreenPause does
        // this).
        ActionsOnActivation();

        if (!disableOnlyCanvas)
        {
            screenGameObject.SetActive(true);
        }
        else
        {
            canvas.enabled = true;
        }

        // Cancels a running fade-out or a pending DisableWithDelay, either of which would hide the
        // screen again. The object is activated above first because Unity cannot start a coroutine
        // on an inactive GameObject.
        StopAllCoroutines();
        StartCoroutine(ActivateScreenCor());
    }

    public virtual void DeactivateScreen()
    {
        if (!screenActivated)
        {
            return;
        }

        ActionsOnDeactivation();

        screenActivated = false;
        // Stops a running fade-in so it cannot make the screen interactable again.
        StopAllCoroutines();
        StartCoroutine(DeactivateScreenCor());
    }

    /// <summary>
    /// Both fades measure real time since startup, so they still play at normal speed when
    /// Time.timeScale is 0 or 0.01.
    /// </summary>
    protected IEnumerator ActivateScreenCor()
    {
        float fadeShowTime = Time.realtimeSinceStartup;
        float endTime = Time.realtimeSinceStartup + activateAnimTime;

        canvas.enabled = true;

        while (Time.realtimeSinceStartup <= endTime)
        {
            // Alpha rises linearly; with activateAnimTime 0.2, a frame 0.1 s in gives alpha 0.5.
            canvasGroup.alpha = (Time.realtimeSinceStartup - fadeShowTime) / activateAnimTime;
            yield return null;
        }
        // Interaction comes back only after the fade-in finishes, and alpha is set to exactly 1
        // because the last frame of the loop can stop short of it.
        canvasGroup.interactable = startInteractable;
        canvasGroup.alpha = 1;
    }

    protected IEnumerator DeactivateScreenCor()
    {
        float fadeShowTime = Time.realtimeSinceStartup;
        float endTime = Time.realtimeSinceStartup + deactivateAnimTime;

        canvasGroup.interactable = false;

        while (Time.realtimeSinceStartup <= endTime)
        {
            // The mirror of the fade-in: 0.05 s into a 0.2 s fade, alpha is 0.75.
            canvasGroup.alpha = 1 - (Time.realtimeSinceStartup - fadeShowTime) / deactivateAnimTime;
            yield return null;
        }
        canvasGroup.alpha = 0;

        // Hides the screen the same way activation showed it, so disableOnlyCanvas must not change
        // while the screen is visible.
        if (disableOnlyCanvas)
        {
            canvas.enabled = false;
        }
        else
        {
            screenGameObject.SetActive(false);
        }
    }

    protected virtual void ActionsOnActivation() { }
    protected virtual void ActionsOnDeactivation() { }

    protected virtual void FindComponents()
    {
        canvas = GetComponent<Canvas>();

        canvasGroup = GetComponent<CanvasGroup>();

        // Finds the game manager first, then falls back to the menu manager, so the same screen
        // works in either kind of scene.
        uiManager = ObjectFinder.GetGameManager();
        if (uiManager == null)
        {
            uiManager = ObjectFinder.GetMenuManager();
        }

        screenGameObject = this.gameObject;

        canvasGroup.alpha = 0;

        // Read here, before any fade has changed the CanvasGroup, so it keeps the value set in the
        // editor.
        startInteractable = canvasGroup.interactable;

        StartCoroutine(DisableWithDelay());
    }

    protected IEnumerator DisableWithDelay()
    {
        // Waiting one frame lets an ActivateScreen call in the first frame cancel this hide
        // through StopAllCoroutines.
        yield return null;

        screenActivated = false;
        if (disableOnlyCanvas)
        {
            canvas.enabled = false;
        }
        else
        {
            screenGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// DeactivateScreenCor's final SetActive(false) also lands here.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();
    }
}
