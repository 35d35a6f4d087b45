/*
 * Caches references to objects in the current scene so callers avoid repeated searches. These
 * include the managers, the director, the camera, the health sliders, the canvases, the button
 * helpers and the crystal count text. Each static getter runs FindElements only when no instance
 * is held, and FindElements searches only for fields that are still null. The created copy is not
 * kept across scene loads, and OnDestroy clears the static reference, so a new scene's
 * ObjectFinder is searched on first use. Reading instance directly stores a reference without
 * searching, after which the getters skip FindElements; so Initialise or a getter should be the
 * first access.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using BeardedManStudios.Forge.Examples;

/// <summary>
/// A singleton made to cache common objects
/// that we need to find. 
/// </summary>
public class ObjectFinder : MonoBehaviour
{
    #region Singleton
    private static ObjectFinder _instance;

    /// <summary>
    /// Unlike the other singletons, the created copy is not passed to DontDestroyOnLoad, so it is
    /// destroyed with its scene.
    /// </summary>
    public static ObjectFinder instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (ObjectFinder)FindObjectOfType(typeof(ObjectFinder));

                if (_instance == null)
                {
                    GameObject autoSingleton = (GameObject)Instantiate(Resources.Load("ObjectFinder"));
                    _instance = autoSingleton.GetComponent<ObjectFinder>();
                    autoSingleton.name = "(singleton) " + typeof(ObjectFinder).ToString();
                }
            }

            return _instance;
        }
    }
    #endregion

    #region Static Function Aliases
    //Call a method on the singleton from a static context
    public static void Initialise()
    {
        // Does nothing once an instance is held, so a second call in the same scene does not
        // refresh the cached fields.
        if (_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }
    }
    #endregion

    

    GameManager gameManager;
    MenuManager menuManager;
    UIManager uiManager;

    Director director;

    HealthSlider healthSliderUi;
    HealthSlider allyBaseHealthSliderUi;
    HealthSlider enemyBaseHealthSliderUi;
    PlayerSpawner playerSpawner;
    StartGame startGame;
    Camera mainCamera;
    ArmoryManager armoryManager;
    WeaponSpecialButtonHelper[] weaponSpecialButtonHelpers;
    WeaponButtonHelper[] weaponButtonHelpers;

    GameObject[] healthSliders;
    GameObject healthSliderGo;
    GameObject allyBaseHealthSliderGo;
    GameObject enemyBaseHealthSliderGo;
    Transform healthBarCanvasTransform;
    Transform textCanvasTransform;

    Text crystalsText;

    NotificationsManager notificationsManager;
    OrbitalSupportButtonHelper orbitalSupportButtonHelper;
    RespawnUi respawnUI;
    GameModePanelHelper gameModePanelHelper;

    bool demoMode;

    void FindElements()
    {
        // Demo mode is decided by scene name only: true in the "menu" scene and false everywhere
        // else.
        this.demoMode = (SceneManager.GetActiveScene().name == "menu");

        //Find Scene specific components
        if(this.respawnUI == null)
        {
            this.respawnUI = FindObjectOfType<RespawnUi>();
        }
        if (this.director == null)
        {
            this.director = FindObjectOfType<Director>();
        }
        if (this.startGame == null)
        {
            this.startGame = FindObjectOfType<StartGame>();
        }
        if (this.gameManager == null)
        {
            this.gameManager = FindObjectOfType<GameManager>();
        }
        if (this.menuManager == null)
        {
            this.menuManager = FindObjectOfType<MenuManager>();
        }
        if (this.uiManager == null)
        {
            this.uiManager = FindObjectOfType<UIManager>();
        }
        //Only need to search for the components while they're null
        if (this.healthSliderUi == null || this.allyBaseHealthSliderUi == null || this.enemyBaseHealthSliderUi == null)
        {
            //Array to minimise expensive findwithtags to slow FPS
            if (this.healthSliders == null)
            {
                this.healthSliders = GameObject.FindGameObjectsWithTag("HealthSlider");
            }

            // The two canvases are matched inside this same loop, so they must carry the
            // "HealthSlider" tag and be found together with the sliders.
            for (int i = 0; i < this.healthSliders.Length; ++i)
            {
                //Find components
                if (this.healthSliders[i].name == "PlayerHealthSlider")
                {
                    this.healthSliderGo = this.healthSliders[i];

                    if (this.healthSliderGo != null)
                    {
                        this.healthSliderUi = this.healthSliderGo.GetComponent<HealthSlider>();
                    }
                }
                else if (this.healthSliders[i].name == "AllyBaseHealthSlider")
                {
                    this.allyBaseHealthSliderGo = this.healthSliders[i];

                    if (this.allyBaseHealthSliderGo != null)
                    {
                        this.allyBaseHealthSliderUi = this.allyBaseHealthSliderGo.GetComponent<HealthSlider>();
                    }
                    // The ally and enemy base sliders are hidden when found; GetAllyHealthSlidery
                    // and GetEnemyBaseHealthSlider show them again.
                    this.allyBaseHealthSliderGo.SetActive(false);
                }
                else if (this.healthSliders[i].name == "EnemyBaseHealthSlider")
                {
                    this.enemyBaseHealthSliderGo = this.healthSliders[i];

                    if (this.enemyBaseHealthSliderGo != null)
                    {
                        this.enemyBaseHealthSliderUi = this.enemyBaseHealthSliderGo.GetComponent<HealthSlider>();
                    }
                    this.enemyBaseHealthSliderGo.SetActive(false);
                }
                else if (this.healthSliders[i].name == "HealthBarsCanvas")
                {
                    this.healthBarCanvasTransform = this.healthSliders[i].transform;
                }
                else if (this.healthSliders[i].name == "TextCanvasPanel")
                {
                    this.textCanvasTransform = this.healthSliders[i].transform;
                }
            }
        }
        if (this.gameModePanelHelper == null)
        {
            // The panel helper is searched only in the "lobby" scene; in other scenes it stays
            // null.
            if(SceneManager.GetActiveScene().name == "lobby")
            {
                this.gameModePanelHelper = FindObjectOfType<GameModePanelHelper>();
            }
        }

        if (this.playerSpawner == null)
        {
            this.playerSpawner = FindObjectOfType<PlayerSpawner>();
        }

        if (this.mainCamera == null)
        {
            // Takes whichever active Camera the search returns first, not necessarily the one
            // tagged as main.
            this.mainCamera = FindObjectOfType<Camera>();
        }

        if (this.armoryManager == null)
        {
            this.armoryManager = FindObjectOfType<ArmoryManager>();
        }

        if (this.notificationsManager == null)
        {
            this.notificationsManager = FindObjectOfType<NotificationsManager>();
        }

        if (this.weaponSpecialButtonHelpers == null)
        {
            // Once a non-null array is stored it is not searched again, even if it was empty at
            // the time.
            this.weaponSpecialButtonHelpers = FindObjectsOfType(typeof(WeaponSpecialButtonHelper)) as WeaponSpecialButtonHelper[];
        }

        if (this.weaponButtonHelpers == null)
        {
            this.weaponButtonHelpers = FindObjectsOfType(typeof(WeaponButtonHelper)) as WeaponButtonHelper[];
        }

        if (this.orbitalSupportButtonHelper == null)
        {
            this.orbitalSupportButtonHelper = FindObjectOfType<OrbitalSupportButtonHelper>();
        }

        if (this.crystalsText == null)
        {
            // Searched by exact object name; if no object has that name the text stays null and is
            // searched again on the next FindElements.
            GameObject g = GameObject.Find("CrystalCoutText");

            if (g != null)
            {
                this.crystalsText = g.GetComponent<Text>();
            }
        }
    }

    /// <summary>
    /// Each getter follows the same pattern: search only if no instance is held, then return the
    /// cached field, which may still be null.
    /// </summary>
    public static Transform GetHealthBarCanvasTransform()
    {
        if (_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }

        return _instance.healthBarCanvasTransform;
    }

    public static Transform GetTextCanvasTransform()
    {
        if (_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }

        return _instance.textCanvasTransform;
    }

    public static GameModePanelHelper GetGameModePanelHelper()
    {
        if(_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }

        return _instance.gameModePanelHelper;
    }

    public static RespawnUi GetRespawnUi()
    {
        if (_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }

        return _instance.respawnUI;
    }

    public static bool GetDemoMode()
    {
        if(_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }

        return _instance.demoMode;
    }

    public static OrbitalSupportButtonHelper GetOrbitalSupportButtonHelper()
    {
        if (_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }

        return _instance.orbitalSupportButtonHelper;
    }

    public static Director GetDirector()
    {
        if (_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }

        //Pity case - incase we changed the scene after loading into the system and then requested this instance
        if (_instance.director == null)
        {
            _instance.director = FindObjectOfType<Director>();
        }

        return _instance.director;
    }

    public static StartGame GetStartGame()
    {
        if(_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }

        return _instance.startGame;
    }

    public static HealthSlider GetHealthSlider()
    {
        if(_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }

        return _instance.healthSliderUi;
    }

    public static HealthSlider GetAllyHealthSlidery()
    {
        if(_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }

        // Each call makes the ally slider visible again. It requires that the slider object was
        // found, because its GameObject is used directly.
        _instance.allyBaseHealthSliderGo.SetActive( true);

        return _instance.allyBaseHealthSliderUi;
    }

    public static HealthSlider GetEnemyBaseHealthSlider()
    {
        if(_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }
        // Same rule as the ally slider: the object must have been found, and each call activates
        // it.
        _instance.enemyBaseHealthSliderGo.SetActive( true);
        return _instance.enemyBaseHealthSliderUi;
    }

    public static GameManager GetGameManager()
    {
        if (_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }

        return _instance.gameManager;
    }

    public static MenuManager GetMenuManager()
    {
        if (_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }

        return _instance.menuManager;
    }

    public static UIManager GetUIManager()
    {
        if (_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }

        return _instance.uiManager;
    }

    public static PlayerSpawner GetPlayerSpawner()
    {
        if(_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }

        return _instance.playerSpawner;
    }

    public static Camera GetCamera()
    {
        if (_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }

        return _instance.mainCamera;
    }

    public static ArmoryManager GetArmorymanager()
    {
        if(_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }

        return _instance.armoryManager;
    }

    public static WeaponSpecialButtonHelper[] WeaponSpecialButtonHelpers()
    {
        if (_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }

        return _instance.weaponSpecialButtonHelpers;
    }

    public static WeaponButtonHelper[] WeaponButtonHelpers()
    {
        if (_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }

        return _instance.weaponButtonHelpers;
    }

    public static Text CrystalCountText()
    {
        if (_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }

        return _instance.crystalsText;
    }

    public static NotificationsManager NotificationsManager()
    {
        if(_instance == null)
        {
            ObjectFinder.instance.FindElements();
        }

        return _instance.notificationsManager;
    }

    public void OnDestroy()
    {
        // Clears the static reference so the next getter finds or creates a fresh finder and
        // searches the new scene.
        _instance = null;
    }
}
