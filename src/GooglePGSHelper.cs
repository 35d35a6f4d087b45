/*
 * Signs the player in to Google Play Games and keeps one cloud saved game in step with the unlock
 * flags stored in PlayerPrefs. It also posts the player level to a leaderboard. Static entry
 * points forward to a lazily created instance that survives scene loads. A synchronisation first
 * opens the saved game and reads it, merging cloud unlocks and crystal data into local prefs; it
 * then reopens the slot with isSaving set and commits a save built from the merged local state.
 * cloudSynchronisationRunning stops runs from overlapping; a request that arrives during a run
 * sets synchronizeOneMoreTime, which adds one extra save after a successful commit.
 */
using UnityEngine;
using System.Collections;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System;
using System.Text;


/// <summary>
/// Tutorial: Developing for Google Play Games on Android
/// https://developer.android.com/training/games/index.html
/// </summary>
public class GooglePGSHelper : MonoBehaviour 
{
    /// <summary>
    /// This is a PlayerPrefs key. While it is unset, AutoSignInCour attempts a sign-in even without
    /// the remembered autologin flag, and then sets the key so that this happens only once.
    /// </summary>
    private string versionConst = "LounchedBefore57";

    private string contentToSave;
    private string contentLoaded;
    private string[] loadedGameContent;
    private string[] loadedUnlocksContent;
    private byte[] gameContentByte;
    /// <summary>
    /// True from the start of a sign-in attempt until OnSignedIn runs. GooglePGSsignIn checks it to
    /// refuse a second attempt while one is in flight.
    /// </summary>
    private bool mAuthenticating;
    private bool mSaving;
    /// <summary>
    /// Static so it can be set through the static property before the instance exists. OnSignedIn
    /// reads it and clears it after every attempt, whether it succeeded or failed.
    /// </summary>
    private static bool showLeaderboardAfterLogin;
    /// <summary>
    /// Static like the flag above. OnSignedIn reads it but never clears it, so a pending save stays
    /// requested for later sign-ins.
    /// </summary>
    private static bool saveAfterLogin;
    private UIManager uiManager;
    private PGSButtonManager pgsButtonManager;
    /// <summary>
    /// The leaderboard holds the player level multiplied by 1000. CreateSaveGame writes it and
    /// ReadLevelDataFromLeaderboard reads it back.
    /// </summary>
    private string levelHigscoreId = "LEADERBOARD_ID_PLACEHOLDER";

    public bool Authenticating
    {
        get { return mAuthenticating; }
    }

    public bool Authenticated
    {
        // Reads the active Social platform's user, which is the Play Games user only after
        // GooglePGSsignIn has activated that platform.
        get { return Social.localUser.authenticated; }
    }

    private void OnEnable()
    {
        uiManager = ObjectFinder.GetUIManager();
    }

    /// <summary>
    /// Starts automatic sign-in only on Android. Separately, on the first call on a device (tracked
    /// by LevEqCheckLocal), it derives a level from the locally unlocked items.
    /// </summary>
    public static void Initialise()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            instance.AutoSignin();
        }

        if (PlayerPrefs.GetInt("LevEqCheckLocal", 0) == 0)
        {
            GetLegacyLevel();
            PlayerPrefs.SetInt("LevEqCheckLocal", 1);
            PlayerPrefs.Save();
        }
    }

    public static void GPsignIn(bool signInByButton)
    {
        instance.GooglePGSsignIn(signInByButton);
    }

    public static void GPsignOut()
    {
        instance.GooglePGSsignOut();
    }

    /// <summary>
    /// A call during a running synchronisation does not start a second run; it is folded into one
    /// follow-up save. Otherwise a fresh run begins with a read, because isSaving is false.
    /// </summary>
    public static void CloudSynchronise(bool _fromButton = false)
    {
        if (instance.cloudSynchronisationRunning)
        {
            instance.synchronizeOneMoreTime = true;
        }
        else
        {
            instance.isSaving = false;
            instance.OpenSavedGame(_fromButton);
        }
    }

    public static bool SaveAfterLogin
    {
        get { return saveAfterLogin; }
            set { saveAfterLogin = value; }
    }

    public static bool ShowLeaderboardAfterLogin
    {
        get { return showLeaderboardAfterLogin; }
        set { showLeaderboardAfterLogin = value; }
    }

    private void AutoSignin()
    {
        StartCoroutine(AutoSignInCour());
    }

    /// <summary>
    /// Yields a frame before acting, so sign-in starts from the coroutine rather than inside
    /// Initialise. On the first run it signs in silently. After that it signs in only if the
    /// previous attempt succeeded, as recorded in GPautologin.
    /// </summary>
    IEnumerator AutoSignInCour()
    {
        yield return null;
        if (PlayerPrefs.GetInt(versionConst, 0) == 0)
        {
            PlayerPrefs.SetInt(versionConst, 1);
            PlayerPrefs.Save();
            GPsignIn(false);
        }
        else
        {
            yield return null;
            if (PlayerPrefs.GetInt("GPautologin", 0) == 1)
            {
                // Clears any pending leaderboard request, so a background sign-in does not open
                // the leaderboard.
                ShowLeaderboardAfterLogin = false;        
                GPsignIn(false);
            }
        }
    }

    private static string mAutoSaveName = "autosaved";

    /// <summary>
    /// Sign In the Google Play Services 
    /// </summary>
    private void GooglePGSsignIn(bool signInByButton)
    {
        uiManager = ObjectFinder.GetUIManager();
        // An existing session or an attempt already in flight only updates the UI and returns, so
        // the platform is not initialised a second time.
        if (Authenticated || mAuthenticating)
        {
            if (signInByButton)
            {
                uiManager.ChangeMode(UIScreen.UIScreenType.Previous);
            }
            uiManager.ShowSignInButton(false);
            return;
        }

        PlayGamesPlatform.DebugLogEnabled = false;
        // Saved games must be enabled in this configuration for the SavedGame calls later in the
        // class to work.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
        PlayGamesPlatform.InitializeInstance(config);              
        
        // Activate makes Play Games the Social.Active platform, which the PlayGamesPlatform casts
        // elsewhere depend on.
        PlayGamesPlatform.Activate();

        mAuthenticating = true;

        if (signInByButton)
        {
            uiManager.ChangeMode(UIScreen.UIScreenType.Previous);
        }

        SignIn(signInByButton);
    }

    private void SignIn(bool _signInByButton)
    {
        // Authenticate reports its result asynchronously; the lambda carries the button flag
        // through to OnSignedIn.
        Social.localUser.Authenticate((bool success) =>
        {
            OnSignedIn(success, _signInByButton);
        });
    }

    private void OnSignedIn(bool _success, bool _signInByButton)
    {
        uiManager = ObjectFinder.GetUIManager();
        if (_success)
        {
            // A pending save request starts a synchronisation only when none is running; that run
            // reads first and then saves.
            if (SaveAfterLogin && !cloudSynchronisationRunning)
            {
                isSaving = false;
                OpenSavedGame();
            }

            if (ShowLeaderboardAfterLogin)
            {
                uiManager.ShowLeaderboard();
            }
        }
        else
        {
            //Sign In failed
            NotificationsManager.ShowNotification(NotificationsManager.NotificationType.GPError);
        }

        ShowLeaderboardAfterLogin = false;
        // Storing the outcome here is what lets AutoSignInCour sign in automatically on later
        // launches; a failure turns that off.
        PlayerPrefs.SetInt("GPautologin", _success ? 1 : 0);
        PlayerPrefs.Save();

        // The sign-in button stays visible only after a failed attempt.
        uiManager.ShowSignInButton(!_success);

        mAuthenticating = false;
    }

    /// <summary>
    /// Marks a synchronisation as running before the asynchronous open. isSaving, set by the
    /// caller, decides in OnSavedGameOpened whether the opened slot is read or written. Conflicting
    /// copies are resolved by keeping the one with the longest playtime, which SaveGameData raises
    /// on every commit.
    /// </summary>
    private void OpenSavedGame(bool _fromButton = false)
    {
        cloudSynchronisationRunning = true;

        if (Social.localUser.authenticated)
        {            
            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(mAutoSaveName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpened);            
        }
        else
        {
            // When the player is not signed in, a sync started from a button sends them to the
            // login screen. Both sync flags are reset so that later requests are not blocked.
            if (_fromButton)
            {
                ObjectFinder.GetUIManager().ChangeMode(UIScreen.UIScreenType.MenuLoginUI);
            }
            cloudSynchronisationRunning = false;
            synchronizeOneMoreTime = false;
        }
    }

    public void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        { 
            if (!isSaving)
            {
                LoadGameData(game);
            }
            else
            {
                SaveGameData(game);
            }
        }
        else
        {
            // Any failure ends the run and drops a queued follow-up request.
            cloudSynchronisationRunning = false;
            synchronizeOneMoreTime = false;
        }
    }

    private void LoadGameData(ISavedGameMetadata game)
    {
        ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, OnSavedGameDataRead);        
    }

    public void OnSavedGameDataRead(SavedGameRequestStatus status, byte[] data)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            // After the cloud data is merged locally, the leaderboard level is requested
            // asynchronously and the slot is reopened for writing. The commit therefore holds
            // local and cloud unlocks combined.
            ProcessCloudData(data);
            ReadLevelDataFromLeaderboard();
            // when game load - synchronize now with new data
            isSaving = true;
            OpenSavedGame();
        }
        else
        {
            cloudSynchronisationRunning = false;
            synchronizeOneMoreTime = false;
        }
    }

    private void ReadLevelDataFromLeaderboard()
    {
        // Requests the single all-time entry centred on the player. The stored value is the level
        // times 1000, so 12500 is passed on as "12.5".
        PlayGamesPlatform.Instance.LoadScores(levelHigscoreId, LeaderboardStart.PlayerCentered, 1, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, (data) =>
            {
                // A player with no score on the board has no level to read.
                if (data.PlayerScore == null) return;
                long res = data.PlayerScore.value;
                CrystalsManager.ReadCloudData((res / 1000.0f).ToString());
           });
    }

    private void SaveGameData(ISavedGameMetadata game)
    {
        SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
        // Played time is floored to whole minutes and then increased by one, so 7.4 minutes
        // becomes 8. Each commit therefore raises the playtime that the conflict strategy
        // compares.
        builder = builder.WithUpdatedPlayedTime(TimeSpan.FromMinutes(Math.Floor(game.TotalTimePlayed.TotalMinutes) + 1))
            .WithUpdatedDescription("Saved game at " + DateTime.Now);
        SavedGameMetadataUpdate updatedMetadata = builder.Build();
        // Building the payload also posts the current level score when the player is signed in.
        byte[] savedData = CreateSaveGame();

        ((PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate(game, updatedMetadata, savedData, OnSavedGameWritten);        
    }

    /// <summary>
    /// The running flag is cleared whatever the status. After a successful commit, a queued request
    /// triggers one more open-and-save pass, and that pass skips the read.
    /// </summary>
    public void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            NotificationsManager.ShowNotification(NotificationsManager.NotificationType.DataSaved);
        }
        else
        {
            synchronizeOneMoreTime = false;
        }

        cloudSynchronisationRunning = false;

        if (synchronizeOneMoreTime)
        {
            synchronizeOneMoreTime = false;
            isSaving = true;
            OpenSavedGame();
        }
    }

    /// <summary>
    /// Opens the autosave slot with the same source and conflict settings as a synchronisation, and
    /// hands the result to DeleteSavedGame.
    /// </summary>
    private void DeleteGameData()
    {
        ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(
          mAutoSaveName,
          DataSource.ReadCacheOrNetwork,
          ConflictResolutionStrategy.UseLongestPlaytime,
          DeleteSavedGame);
    }

    public void DeleteSavedGame(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            ((PlayGamesPlatform)Social.Active).SavedGame.Delete(game);            
        }
        else
        {
            cloudSynchronisationRunning = false;
            synchronizeOneMoreTime = false;
        }
    }

    /// <summary>
    /// Signing out also clears GPautologin, so the next launch does not sign in automatically, and
    /// shows the sign-in button again.
    /// </summary>
    public void GooglePGSsignOut()
    {
        uiManager = ObjectFinder.GetUIManager();
        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        PlayerPrefs.SetInt("GPautologin", 0);
        PlayerPrefs.Save();
        mAuthenticating = false;
        uiManager.ShowSignInButton(true);
    }
    
    /// <summary>
    /// Fill the Instance variable.
    /// </summary>
    private static GooglePGSHelper _instance;
    /// <summary>
    /// Returns the cached instance if there is one. Otherwise it uses one already in the scene, or
    /// creates a new GameObject with the component and keeps it across scene loads. All the static
    /// methods above go through this property.
    /// </summary>
    public static GooglePGSHelper instance
    {
        get
        {
            if (_instance != null)
                return _instance;

            //whether the script instance exists on this scene
            _instance = FindObjectOfType<GooglePGSHelper>();
            if (_instance != null)
                return _instance;

            //default position
            GameObject go = new GameObject("GooglePGSHelper");
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;

            //make a script an attached component
            _instance = go.AddComponent<GooglePGSHelper>();
            go.GetComponent<GooglePGSHelper>().enabled = true;

            //The singleton gameObject (and all it's components and child objects) won't be destroyed.
            DontDestroyOnLoad(go);

            return _instance;
        }
    }

    #region Save/Load to Cloud
    #region Buffer
    /// <summary>
    /// Replaced by a new builder on every CreateSaveGame call.
    /// </summary>
    System.Text.StringBuilder buffer;
    #endregion

    /// <summary>
    /// Chooses between reading and writing when a saved-game open completes.
    /// </summary>
    bool isSaving;
    /// <summary>
    /// True from OpenSavedGame until the run ends in success or failure. CloudSynchronise checks it
    /// to queue a request instead of starting an overlapping run.
    /// </summary>
    bool cloudSynchronisationRunning;
    /// <summary>
    /// Set by a CloudSynchronise call during a running sync, and consumed once in
    /// OnSavedGameWritten.
    /// </summary>
    bool synchronizeOneMoreTime;

    //START : Save
    private byte[] CreateSaveGame()
    {
        // The payload is every set unlock key followed by ';', then '|', then the crystal data,
        // all ASCII-encoded. For example, two unlocked levels give
        // game_level0;game_level3;|<crystal data>.
        buffer = new System.Text.StringBuilder();

        int currentValue = 0;
        // Player model and drone flags count only when exactly 1; the later categories accept any
        // value of 1 or more. Either way, the loading side writes back 1.
        for (int i = 0; i < 15; i++)
        {
            currentValue = PlayerPrefs.GetInt(ArmoryManager.plUnl + i, 0);
            if (currentValue == 1)
            {
                buffer.Append(ArmoryManager.plUnl + i + ";");
            }
        }
        for (int i = 0; i < 19; i++)
        {
            currentValue = PlayerPrefs.GetInt(ArmoryManager.drUnl + i, 0);
            if (currentValue == 1)
            {
                buffer.Append(ArmoryManager.drUnl + i + ";");
            }
        }
        for (int i = 0; i < 15; i++)
        {
            currentValue = PlayerPrefs.GetInt("game_level" + i, 0);
            if (currentValue >= 1)
            {
                buffer.Append("game_level" + i + ";");
            }
        }
        for (int i = 0; i < 45; i++)
        {
            currentValue = PlayerPrefs.GetInt(ArmoryManager.wpUnl + i, 0);
            if (currentValue >= 1)
            {
                buffer.Append(ArmoryManager.wpUnl + i + ";");
            }
        }
        for (int i = 0; i < 35; i++)
        {
            currentValue = PlayerPrefs.GetInt(ArmoryManager.mtUnl + i, 0);
            if (currentValue >= 1)
            {
                buffer.Append(ArmoryManager.mtUnl + i + ";");
            }
        }
        for (int i = 0; i < 15; i++)
        {
            currentValue = PlayerPrefs.GetInt(ArmoryManager.peUnl + i, 0);
            if (currentValue >= 1)
            {
                buffer.Append(ArmoryManager.peUnl + i + ";");
            }
        }
        for (int i = 0; i < 15; i++)
        {
            currentValue = PlayerPrefs.GetInt(ArmoryManager.mwUnl + i, 0);
            if (currentValue >= 1)
            {
                buffer.Append(ArmoryManager.mwUnl + i + ";");
            }
        }

        if (Social.localUser.authenticated)
        {
            // The level is sent as an integer scaled by 1000, which keeps three decimals: level
            // 12.5 posts 12500.
            long scoreToPost = (long)(ExperienceVisualizer.GetLevelFloat() * 1000.0f);
            Social.ReportScore(scoreToPost, levelHigscoreId, (bool success) =>
                {
                    if (success)
                    {
                        Debug.Log("report level success");
                    } 
                    else
                    {
                        Debug.Log("fail to report level");
                    }
                }
            );
        }

        // This '|' separates the unlocks from the crystal data; ProcessCloudData splits on it.
        buffer.Append("|");
        buffer.Append(CrystalsManager.CreateCloudData());

        contentToSave = buffer.ToString();
        gameContentByte = Encoding.ASCII.GetBytes(contentToSave);
        return gameContentByte;        
    }
    //END
    
    //START : Load
    private void ProcessCloudData(byte[] cloudData)
    {
        // An empty slot changes nothing locally, and the save that follows uploads the local
        // state.
        if (cloudData.Length == 0)
            return;

        contentLoaded = Encoding.ASCII.GetString(cloudData);

        char separator = '|';
        loadedGameContent = contentLoaded.Split(separator);
      
        // Data without a '|' carries unlocks only; otherwise the second part goes to
        // CrystalsManager. Anything after a second '|' is ignored.
        if(loadedGameContent.Length == 1)
        {
            ProcessUnlocks(loadedGameContent[0]);
        }
        else
        {
            ProcessUnlocks(loadedGameContent[0]);
            CrystalsManager.ReadCloudData(loadedGameContent[1]);
        }

        // Records once, on this device, that cloud data has been merged.
        if (PlayerPrefs.GetInt("LevEqCheckCloud", 0) == 0)
        {
            PlayerPrefs.SetInt("LevEqCheckCloud", 1);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// The merge only adds: each non-empty key is set to 1 if it is locally 0, and nothing is
    /// cleared. The empty piece after the final ';' is skipped, and local unlocks missing from the
    /// cloud copy survive.
    /// </summary>
    private void ProcessUnlocks(string _loadedString)
    {
        char separator = ';';
        loadedUnlocksContent = _loadedString.Split(separator);
        string unlockKey = null;
        for (int i = 0; i < loadedUnlocksContent.Length; i++)
        {
            unlockKey = loadedUnlocksContent[i];
            if (unlockKey.Length > 0)
            {
                if (PlayerPrefs.GetInt(unlockKey, 0) == 0)
                {
                    PlayerPrefs.SetInt(unlockKey, 1);
                }
            }
        }
        PlayerPrefs.Save();
    }

    //END
    #endregion

    #region Temporary functions to transfer data between two versions.S
    static void GetLegacyLevel()
    {
        // Takes the highest level requirement among the unlocked player models, drones, primaries
        // and materials, counting only flags equal to 1. For example, unlocks that need levels 4
        // and 9 give 9.
        int currentValue = 0;
        int currentLevel = 0;
        int maxLevel = 0;
        ItemStats its;
        for (int i = 0; i < 15; i++)
        {
            currentValue = PlayerPrefs.GetInt(ArmoryManager.plUnl + i, 0);
            if (currentValue == 1)
            {
                its = GameDataContainer.GetItemStats(ArmoryManager.ItemType.PlayerModel, i);
                currentLevel = its.LevelRequirement;
                if (currentLevel > maxLevel)
                {
                    maxLevel = currentLevel;
                }
            }
        }
        for (int i = 0; i < 19; i++)
        {
            currentValue = PlayerPrefs.GetInt(ArmoryManager.drUnl + i, 0);
            if (currentValue == 1)
            {
                its = GameDataContainer.GetItemStats(ArmoryManager.ItemType.SuppotDrone, i);
                currentLevel = its.LevelRequirement;
                if (currentLevel > maxLevel)
                {
                    maxLevel = currentLevel;
                }
            }
        }
        for (int i = 0; i < 45; i++)
        {
            currentValue = PlayerPrefs.GetInt(ArmoryManager.wpUnl + i, 0);
            if (currentValue == 1)
            {
                its = GameDataContainer.GetItemStats(ArmoryManager.ItemType.Primary, i);
                currentLevel = its.LevelRequirement;
                if (currentLevel > maxLevel)
                {
                    maxLevel = currentLevel;
                }
            }
        }
        for (int i = 0; i < 35; i++)
        {
            currentValue = PlayerPrefs.GetInt(ArmoryManager.mtUnl + i, 0);
            if (currentValue == 1)
            {
                its = GameDataContainer.GetItemStats(ArmoryManager.ItemType.Material, i);
                currentLevel = its.LevelRequirement;
                if (currentLevel > maxLevel)
                {
                    maxLevel = currentLevel;
                }
            }
        }
        // The level is passed on only if it exceeds the current one. With 9 at current level 6,
        // "9" is sent through the same call that the leaderboard read uses.
        if (maxLevel > ExperienceVisualizer.GetLevel())
        {
            CrystalsManager.ReadCloudData(maxLevel.ToString());
        }
    }
    #endregion
}
