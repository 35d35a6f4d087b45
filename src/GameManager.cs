/*
 * Runs one match scene's UI flow and end-of-game bookkeeping. Awake initialises the static
 * managers and caches scene objects. Start picks the first screen one frame later, based on the
 * scene name and whether a network socket exists. While enabled, it listens to static events from
 * ads, character stats, the spawner, the director and the score counter, and turns them into score
 * and crystal changes, respawn screens, mission unlocks and a single game-over. The gameOver flag
 * guards the ending paths so that only the first one takes effect, and crystalsGiven limits the
 * score-to-crystal payout to once per scene load.
 */
using BeardedManStudios.Network;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : UIManager {

    /// <summary>
    /// Both events are invoked without a null check, so a handler must be subscribed before
    /// RecieveAmmoPack or Repair runs.
    /// </summary>
    public delegate void RecieveBonusEvent();
    public static event RecieveBonusEvent OnRecieveBonus;
    public delegate void RepairEvent();
    public static event RepairEvent OnRepair;

    public UISingleScreenBase settingsPanel;
    private GameObject timerPanel;
    private GameObject EventSystem;
    private Text waveNumberText;
    private Text timerText;
    private string shareText;
    private string notificationMessage;
    private int levelRating;
    private int currentRating;
    /// <summary>
    /// GetReward compares the score against this float but divides by its int cast, 9999. A score
    /// of 9999 therefore earns nothing, 10000 earns 1 crystal and 25000 earns 2.
    /// </summary>
    private float scoreToCrystalsPrice = 9999.99f;
    private int rewardedVideoPrice = 1;
    private int adCrystalsCounter;
    /// <summary>
    /// Start copies this into adCrystalsCounter, and each finished video ad lowers that counter by
    /// one for the AdCount label.
    /// </summary>
    private int adCrystalsCounterStart = 3;
    private int unlockBonus;
    private bool crystalsGiven;
    private bool gameOver;
    private bool win;
    private string weaponButtonAmmoTextNow;

    private GameObject adCount;
    private AdManager adManager;
    private GameObject btnRestart;
    public AudioSource bonusSource;
    private ScreenFlash screenFlash;
    private PlayerSpawner playerSpawner;
    private Director director;
    private TutorialUIManager tm;

    /// <summary>
    /// timeLeft counts down only after SetUpTimer gives it a positive value. timerCoolDown paces
    /// label refreshes, and the minute and second fields hold the last values shown.
    /// </summary>
    private float timeLeft;
    private float minutesLeft;
    private float secondsLeft;
    private float maxGameTime;
    private float timerCoolDown;

    /// <summary>
    /// ObjectFinder is initialised before FindComponents because FindComponents fetches the spawner
    /// and director through it.
    /// </summary>
    void Awake() {
        Time.timeScale = 1;
        Application.targetFrameRate = 60;
        LocalisationManager.Initialise();
        CrystalsManager.Initialise();
        ScoreManager.Initialise();
        ObjectFinder.Initialise();
        FindComponents();
        crystalsGiven = false;
    }


    void Start() {
        adCrystalsCounter = adCrystalsCounterStart;

        // Deactivating and reactivating the EventSystem object runs its components' disable and
        // enable callbacks.
        EventSystem = GameObject.Find("EventSystem");
        EventSystem.gameObject.SetActive(false);
        EventSystem.gameObject.SetActive(true);
        StartCoroutine(StartUI());
    }

    public bool Win
    {
        get
        {
            return win;
        }
    }

    public bool GameOver
    {
        get
        {
            return gameOver;
        }
    }

    public int UnlockBonus
    {
        get
        {
            return unlockBonus;
        }
    }



    /// <summary>
    /// The one-frame yield lets the network start before the screen choice. A non-lobby scene with
    /// a socket opens the respawn screen with no cooldown, the lobby with a socket opens the main
    /// UI, and no socket means PVE respawn. When offline with tutorials left, the tutorial screen
    /// then replaces that choice.
    /// </summary>
    private IEnumerator StartUI() {
        //let the network to start first
        yield return null;

        
        Scene scene = SceneManager.GetActiveScene();
        if (scene.name != "lobby" && BeardedManStudios.Network.Networking.PrimarySocket != null)
        {
            ChangeMode(UIScreen.UIScreenType.GameRespawnUI);
            ObjectFinder.GetRespawnUi().StartCooldown(0);
        }
        else if (SceneManager.GetActiveScene().name == "lobby" && BeardedManStudios.Network.Networking.PrimarySocket != null)
        {
            ChangeMode(UIScreen.UIScreenType.GameMainUI);
        }
        else
        {
            ChangeMode(UIScreen.UIScreenType.GameRespawnUIPVE);
        }

        //if it's online,  the server handles the tutorial UI activity, 
        //else the client does
        if (BeardedManStudios.Network.Networking.PrimarySocket == null && tm != null && !tm.AllTutorialsShown())
        {
            ChangeMode(UIScreen.UIScreenType.GameTutorialUI);
        }
    }

    public void ShowSettingsScreen() {
        if(!settingsPanel.ScreenActivated) {
            settingsPanel.Localize();
            settingsPanel.ActivateScreen();
        }
    }

    /// <summary>
    /// A value of zero or less only hides the panel and leaves timeLeft as is. Without a TimerGroup
    /// object nothing is set, so UpdateTimer stays idle.
    /// </summary>
    public void SetUpTimer(float mgt)
    {
        if (timerPanel == null) { return; }
        if (mgt > 0)
        {
            maxGameTime = mgt;
            timeLeft = maxGameTime;
            timerCoolDown = 0;
            timerPanel.SetActive(true);
        }
        else
        {
            timerPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Pairing subscription with OnEnable and OnDisable keeps the static events from calling into
    /// this object once it is disabled or destroyed.
    /// </summary>
    private void OnEnable() {
        eventsSubscribe();
    }

    private void OnDisable() {
        StopAllCoroutines();
        eventsUnSubscribe();
    }

    public void RespawnPlayer()
    {
        playerSpawner.PlayerSpawn();
        ChangeMode(UIScreen.UIScreenType.GameMainUI);

    }

    public void ShowStartRespawnUI()
    {
    }

    public void RespawnPlayerPVP()
    {
        playerSpawner.PlayerSpawn();
        ChangeMode(UIScreen.UIScreenType.GameMainUI);
    }

    /// <summary>
    /// PVP waits 3 seconds of respawn cooldown and the assault modes wait 7, with the screen
    /// switching after a 1-second delay. In every other mode the director's RespawnCount is spent.
    /// For example, 2 becomes 1 and shows the PVE respawn screen, and the next death ends the game
    /// as a loss.
    /// </summary>
    private void PlayerDestroyedProcession() {
        
        if (gameOver) return;
        if (playerSpawner.GameMode == "PVP" )
        {
            ObjectFinder.GetRespawnUi().StartCooldown(3);
            StartCoroutine(ChangeModeWithDelay(UIScreen.UIScreenType.GameRespawnUI));
        }
        else if (playerSpawner.GameMode == "singleAssault" || playerSpawner.GameMode == "Assault")
        {
            ObjectFinder.GetRespawnUi().StartCooldown(7);
            StartCoroutine(ChangeModeWithDelay(UIScreen.UIScreenType.GameRespawnUI));
        }
        //If PVE
        else {
            director = ObjectFinder.GetDirector();
            if (director.RespawnCount > 1) {
            
                director.RespawnCount -= 1;
                ChangeMode(UIScreen.UIScreenType.GameRespawnUIPVE);
            } else {
                GameOverHandler(false);
                ChangeMode(UIScreen.UIScreenType.GameOverUI);
                gameOver = true;
            }
        }
    }


    /// <summary>
    /// Real time since startup is used so the delay runs even if timeScale is 0. Checking gameOver
    /// afterwards keeps a game-over screen that appeared during the wait from being replaced.
    /// </summary>
    private IEnumerator ChangeModeWithDelay(UIScreen.UIScreenType targetType)
    {
        float pause = Time.realtimeSinceStartup + 1f;
        while (Time.realtimeSinceStartup <= pause)
        {
            yield return null;
        }
        if (!gameOver) ChangeMode(targetType);

    }


    /// <summary>
    /// The team whose base was destroyed loses, so the local player wins whenever its TeamId
    /// differs from that team.
    /// </summary>
    private void BaseDestroyedProcession(ulong destroyedBaseTeamId) {
        if (gameOver) return;
        if (PlayerSpawner.TeamId != destroyedBaseTeamId) {
            win = true;
        } else {
            win = false;
        }
        GameOverHandler(win);
        gameOver = true;
        ChangeMode(UIScreen.UIScreenType.GameOverUI);
    }


    public void restart() {
        SceneLoader.LoadLevel(SceneManager.GetActiveScene().name);
    }

    public void bonusSoundPlay() {
        if(SettingsManager.enableSounds && bonusSource != null) {
            bonusSource.Play();
        }
    }


    /// <summary>
    /// A match left before it ends is closed as a loss and still pays the score reward. Each step
    /// is wrapped so that a failure there does not stop leaving and disconnecting.
    /// </summary>
    public void exit() {
        Debug.Log("Exit! gameOver: "+gameOver);
        if (gameOver == false)
        {

            try
            {
                GameOverHandler(false);
                GetReward();
            }
            catch
            {
                //nothing
            }
            
            
        }

        try
        {
            playerSpawner.AllExit();
            Networking.Disconnect();
        }
        catch
        {
            //nothing
        }
    }

    public void ScoreHandler(int score){
        if (gameOver) return;
        ScoreManager.ChangeScore(score);
        
    }

    public void ScoreHandlerPVP() {
    }

    /// <summary>
    /// Negative counts also pass to CrystalsManager, but only a gain flashes the screen and plays
    /// the bonus sound.
    /// </summary>
    public void GetCrystals(int crystalsCount) {

        CrystalsManager.ChangeCrystalsCount(crystalsCount);
        if(crystalsCount > 0)
        {
            ScreenFlashHandler((int)ScreenFlash.flashMode.bonus);
        }
        
    }

    /// <summary>
    /// A repair costs one crystal and resets the orbital-support cooldown; with no crystals the
    /// player is sent to the get-crystals screen instead.
    /// </summary>
    public void Repair()
    {
        Debug.Log("repair");
        if (CrystalsManager.GetCrystalsCount() >= 1)
        {
            CrystalsManager.ChangeCrystalsCount(-1);
            OnRepair();
            ObjectFinder.GetOrbitalSupportButtonHelper().ResetCooldown();
            ChangeMode(UIScreen.UIScreenType.GameMainUI);
        }
        else
        {
            ChangeMode(UIScreen.UIScreenType.GameGetCrystalsUI);
        }
    }

    public void RecieveAmmoPack()
    {
        if (CrystalsManager.GetCrystalsCount() >= 1)
        {
            CrystalsManager.ChangeCrystalsCount(-1);
            OnRecieveBonus();
            ObjectFinder.GetOrbitalSupportButtonHelper().ResetCooldown();
            ChangeMode(UIScreen.UIScreenType.GameMainUI);
        }
        else
        {
            ChangeMode(UIScreen.UIScreenType.GameGetCrystalsUI);
        }
    }

    /// <summary>
    /// Winning is decided by comparing the announced winner id to the local player's owner id.
    /// </summary>
    private void GameOverPVP(ulong winnerId) {
        if (gameOver) return;
        if (winnerId == playerSpawner.MyOwnerId) {
            win = true;
        } else {
            win = false;
        }
        GameOverHandler(win);
        ChangeMode(UIScreen.UIScreenType.GameOverUI);
        gameOver = true;
    }


    /// <summary>
    /// The crystalsGiven flag is reset only in Awake, so repeated calls, from exit and from
    /// OnApplicationQuit for example, pay out at most once per scene load.
    /// </summary>
    public int GetReward() {

        if (crystalsGiven) return 0;

        int score = ScoreManager.GetScore();
        int crystalsCount = 0;
        if(score >= scoreToCrystalsPrice && !crystalsGiven) {
            crystalsCount = score / (int)scoreToCrystalsPrice;
            GetCrystals(crystalsCount);
            crystalsGiven = true;
        }

        return crystalsCount;
    }

    /// <summary>
    /// An offline player or the host gets the restart button; a networked client does not.
    /// </summary>
    public bool GetRestartButtonStatus() {
        if (Networking.PrimarySocket == null || Networking.PrimarySocket.IsServer)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A win in PVP, Assault or singleAssault adds 10000 points before the score is read, which
    /// alone reaches the one-crystal reward threshold. The share text and both leaderboard reports
    /// use that final score, and the reports run only for a signed-in user. Setting gameOver at the
    /// end makes every later call return at once.
    /// </summary>
    public void GameOverHandler(bool isWin) {
        if (gameOver) return;

        if (isWin == true)
        {
            if (playerSpawner.GameMode == "PVP" || playerSpawner.GameMode == "Assault" || playerSpawner.GameMode == "singleAssault")
            {
                ScoreManager.ChangeScore(10000);
            }
        }
        int score = ScoreManager.GetScore();
        ObjectFinder.GetDirector().SetLevelRating();

        shareText = "I've just got " + score + " points while protecting the base from evil robots in amazing #CyberSpere game. Google Play: https://goo.gl/OM63nw (FREE)";

        if (Social.Active.localUser.authenticated)
        {
            //report score
            Social.ReportScore(score, "YOUR_SCENE_SCORE_LEADERBOARD_ID", (bool success) =>
            {
                if (success)
                {
                    Debug.Log("report scene score success");
                }
                else
                {
                    Debug.Log("fail to report scene score");
                }
            });


            //report score
            Social.ReportScore(score, getLeaderboard(), (bool success) =>
            {
                if (success)
                {
                    Debug.Log("report global score success");
                }
                else
                {
                    Debug.Log("fail to report global score");
                }
            });

        }

        gameOver = true;
    }

    /// <summary>
    /// Requires a non-PVP mode, a running game and a nonzero saved rating for this scene. The first
    /// digit run in the scene name is the level number: a scene named level3 unlocks game_level4
    /// once and pays MissionCompleteBonus(3), which is 3. win is set even when the next level was
    /// already open or the name has no digits.
    /// </summary>
    private void MissionCompleteProcess() {
        if(playerSpawner.GameMode == "PVP") return;

        if (gameOver) return;
        Scene scene = SceneManager.GetActiveScene();
        string name = scene.name;
        int lvlNum = 0;
        int lvlNumNext = 0;

        if(currentRating == 0) return;

        Match match = Regex.Match(name, @"(\d+)");
        if (match.Success) {
            lvlNum = int.Parse(match.Groups[1].Value);
            lvlNumNext = lvlNum+1;

            //if not opened yet
            if (PlayerPrefs.GetInt("game_level"+lvlNumNext, 0) == 0)
            {
                PlayerPrefs.SetInt("game_level" + lvlNumNext, 1);
                PlayerPrefs.SetString("lastUnlockedLevel", "game_level" + lvlNumNext);
                PlayerPrefs.Save();

                unlockBonus = MissionCompleteBonus(lvlNum);
                CrystalsManager.ChangeCrystalsCount(unlockBonus);

                if (playerSpawner.GameMode == "single")
                {
                    ChangeMode(UIScreen.UIScreenType.GameMissionCompleteUI);
                }

                else
                {
                    NotificationsManager.ShowNotification(NotificationsManager.NotificationType.MissionComplete, string.Empty);
                }
            }
            
        }

        win = true;
    }

    /// <summary>
    /// Levels 1 to 3 pay 3 crystals, 4 and 5 pay 4, 6 to 9 pay 5 to 8, and any other number pays 1.
    /// </summary>
    private int MissionCompleteBonus(int levelNum) {
        switch (levelNum) {
        case 1: return 3;
        case 2: return 3;
        case 3: return 3;
        case 4: return 4;
        case 5: return 4;
        case 6: return 5;
        case 7: return 6;
        case 8: return 7;
        case 9: return 8;
        default: return 1;
        }
    }

    /// <summary>
    /// Builds an Android plain-text send intent carrying shareText, which GameOverHandler fills in,
    /// so sharing before game over sends no score text. The Java bridge classes work only in an
    /// Android player.
    /// </summary>
    public void Share() {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "SUBJECT");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }

    public void Rate() {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.cyteno.cybersphere");
    }
    
    /// <summary>
    /// When the user is not signed in, the flag lets the leaderboard open after login completes.
    /// </summary>
    public override void ShowLeaderboard() {
        if (Social.Active.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.ShowLeaderboardUI(getLeaderboard());
        }
        else
        {
            GooglePGSHelper.ShowLeaderboardAfterLogin = true;
            ChangeMode(UIScreen.UIScreenType.GameLoginUI);
        }
    }

    private void ScreenFlashHandler(int flashType) {
        screenFlash.VisualiseFlash(flashType);
        if(flashType == (int)ScreenFlash.flashMode.bonus) {
            this.bonusSoundPlay();
        }
    }

    public void ShowAd(string type) {
        adManager.ShowVideoAds();
    }

    /// <summary>
    /// Grants rewardedVideoPrice crystals, updates the remaining-ads label if it exists, and
    /// returns to the previous screen.
    /// </summary>
    public void videoAdSuccess() {
        CrystalsManager.ChangeCrystalsCount(rewardedVideoPrice);
        adCrystalsCounter--;
        if(adCount != null) {
            adCount.GetComponent<Text>().text = adCrystalsCounter.ToString();
        }
        ChangeMode(UIScreen.UIScreenType.Previous);
    }

    public void videoAdFail() {
    }

    public void videoAdSkipped() {
        //no need to implement anything
    }

    public void ShowMissionCompleteNotification() {
        NotificationsManager.ShowNotification(NotificationsManager.NotificationType.MissionComplete, string.Empty);
    }

    /// <summary>
    /// Escape is ignored while the inherited escapeCooldown is set, and EscapeCooldownCor keeps one
    /// held key press from closing several screens.
    /// </summary>
    void Update() {
        if (Input.GetKey(KeyCode.Escape) && !escapeCooldown)
        {
            // An open dialog (the settings panel) closes first.
            if (singleScreens.Count > 0)
            {
                CloseLastSingleScreen();
            }
            else
            {
                GoToDefaultScreen();
            }
            StartCoroutine(EscapeCooldownCor());
        }

    
        UpdateTimer();

    }

    /// <summary>
    /// The label refreshes every half second rather than every frame. When time runs out, a match
    /// not yet over ends as a win.
    /// </summary>
    private void UpdateTimer()
    {
        // A timeLeft of zero or less means no timer is running, or it has already expired.
        if (timeLeft <= 0) { return; }
        timeLeft -= Time.deltaTime;
        timerCoolDown += Time.deltaTime;
        if (timerCoolDown > 0.5f)
        {
            timerCoolDown = 0f;

            // For example, 125.3 seconds left gives 2 minutes and 5.3 seconds, shown as 2:05.
            // Clamping at 59 stops a value such as 59.8 from rounding to 60 in the label.
            minutesLeft = Mathf.Floor(timeLeft / 60);
            secondsLeft = timeLeft % 60;
            if (secondsLeft > 59) { secondsLeft = 59; }
            // Once timeLeft drops below zero, Floor gives -1 minutes, so the label is pinned at
            // 0:00.
            if (minutesLeft < 0)
            {
                minutesLeft = 0f;
                secondsLeft = 0f;
            }
            timerText.text = string.Format("{0:0}:{1:00}", minutesLeft, secondsLeft);
        }

        if (timeLeft < 0 && !gameOver)
        {
            win = true;
            ChangeMode(UIScreen.UIScreenType.GameOverUI);
            gameOver = true;
        }
        
    }

    

    /// <summary>
    /// A wave number of maxWaveNum + 1 signals that all waves are done, so the mission is
    /// completed. For example, with a maximum of 10, wave 11 completes the mission, and because 10
    /// &lt; 11 the label is just 11. Otherwise a finite maximum shows 3/10 style text unless the
    /// saved rating is above 1.
    /// </summary>
    private void NewWaweHandler(float pauseTime, int waveNum, int maxWaveNum, bool bossWave) {
        //all waves completed
        if (maxWaveNum > 0 && waveNum == (maxWaveNum+1))
        {
            MissionCompleteProcess();
        }

        if (maxWaveNum == 0 || maxWaveNum < waveNum || currentRating > 1)
        {
            notificationMessage = waveNum.ToString();
        }
        else
        {
            notificationMessage = waveNum+"/"+ maxWaveNum;
        }

        if (bossWave == true)
        {
            NotificationsManager.ShowNotification(NotificationsManager.NotificationType.WaveBoss, notificationMessage);
        }
        else
        {
            NotificationsManager.ShowNotification(NotificationsManager.NotificationType.Wave, notificationMessage);
        }
        

    }

    /// <summary>
    /// Quitting mid-match finalises it as a loss with its reward, like exit, but here leaving and
    /// disconnecting are not wrapped.
    /// </summary>
    void OnApplicationQuit()
    {
        if (gameOver == false)
        {
            try
            {
                GameOverHandler(false);
                GetReward();
            }
            catch
            {
                //nothing
            }
        }
        playerSpawner.AllExit();
        Networking.Disconnect();
    }

    /// <summary>
    /// TimerGroup starts hidden, so its text is looked up among inactive children; SetUpTimer shows
    /// it. The saved rating is read under the scene name as its key.
    /// </summary>
    protected override void FindComponents() {
        base.FindComponents();
        timerPanel = GameObject.Find("TimerGroup");
        if(timerPanel != null) timerPanel.SetActive(false);

        if(timerPanel != null) timerText = timerPanel.GetComponentInChildren<Text>(true);


        playerSpawner = ObjectFinder.GetPlayerSpawner();
        adManager = FindObjectOfType<AdManager>();

        director = ObjectFinder.GetDirector();

        adCount = GameObject.Find("AdCount");

        EventSystem = GameObject.Find("EventSystem");

        tm = GetComponentInChildren<TutorialUIManager>(true);

        // MissionCompleteProcess and NewWaweHandler both read this value; 0 means no rating has
        // been saved for the scene.
        currentRating = PlayerPrefs.GetInt(SceneManager.GetActiveScene().name, 0);

        screenFlash = GetComponentInChildren<ScreenFlash>();
    }

    /// <summary>
    /// Each handler added here must be removed in eventsUnSubscribe, because the static events
    /// would otherwise keep calling this destroyed object after a scene change.
    /// </summary>
    private void eventsSubscribe() {
        AdManager.onVideoAdShowFinished += videoAdSuccess;
        AdManager.onVideoAdShowFailed += videoAdFail;
        AdManager.onVideoAdShowSkipped += videoAdSkipped;
        CharacterStats.screenFlash += ScreenFlashHandler;
        PlayerSpawner.OnDisplayNewWawe += NewWaweHandler;

        Director.ApplyScore += ScoreHandler;

        CharacterStats.OnGetCrystals += GetCrystals;

        CharacterStats.OnPlayerDestroyed += PlayerDestroyedProcession;
        CharacterStats.OnBaseDestroyed += BaseDestroyedProcession;

        ScoreCounter.OnGameOverPVP += GameOverPVP;



    }




    private void eventsUnSubscribe() {
        AdManager.onVideoAdShowFinished -= videoAdSuccess;
        AdManager.onVideoAdShowFailed -= videoAdFail;
        AdManager.onVideoAdShowSkipped -= videoAdSkipped;

        CharacterStats.screenFlash -= ScreenFlashHandler;

        PlayerSpawner.OnDisplayNewWawe -= NewWaweHandler;

        Director.ApplyScore -= ScoreHandler;

        CharacterStats.OnGetCrystals -= GetCrystals;

        CharacterStats.OnPlayerDestroyed -= PlayerDestroyedProcession;
        CharacterStats.OnBaseDestroyed -= BaseDestroyedProcession;

        ScoreCounter.OnGameOverPVP -= GameOverPVP;

    }

}
