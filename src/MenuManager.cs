/*
 * Runs the main menu. Awake resets time and frame rate, initialises the crystal, sign-in,
 * localisation and object-lookup helpers, grants the starting unlocks in PlayerPrefs, reshapes the
 * menu by hierarchy paths and wires the ad shop button to a daily reward counter. Start waits two
 * frames in a coroutine, then switches to the main screen and shows any stored version-mismatch
 * dialog. While enabled, the manager listens for finished video ads and for crystal count changes,
 * and Update maps Escape to closing dialogs, returning to the default screen or quitting. Other
 * helpers route leaderboard and cloud save through the login screen when the user is not signed
 * in, sell maximum experience for crystals and show Android toasts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using BeardedManStudios.Network;
using SmartLocalization;

/// <summary>
/// Keeps one static instance: the constructor sets it, and getInstance searches the scene for a
/// MenuManager when it is null.
/// </summary>
public class MenuManager : UIManager
{
    public UISingleScreenBase myClientDepricatedPanel; //消息框提示用户购买最新版本
    public UISingleScreenBase serverDepricatedPanel; //服务器版本过低 游戏无法运行
    public UISingleScreenBase exitDialogPanel; //退出游戏确认提示框
    public UISingleScreenBase getCrystalsPanel; //获取水晶提示框
    public UISingleScreenBase getExpPanel;//获取等级提示框
    public UISingleScreenBase updateDialogPanel; //更新游戏提示
    protected GameObject EventSystem;
    protected int _levelsUnlocked = 0;

    protected int targetUnlocked;

    protected int currentModelPrice;

    /// <summary>
    /// Filled by FindComponents through a scene search, so it is null when no AdManager exists in
    /// the scene.
    /// </summary>
    protected AdManager adManager; //广告管理器

    //相当于在别的地方得到该类的实例对象
    private static MenuManager instance;

    // 构造
    public MenuManager()
    {
        // Each construction overwrites the static field, so the last MenuManager created is the
        // one getInstance returns.
        instance = this;
    }

    public static string MidState
    {
        get
        {
            return "z}2G";
        }
    }
    public static string EndState {
        get
        {
            return "}T6m";
        }
    }

    public string startState = "menu";

    private void Awake()
    {
        // Time.timeScale is global and persists across scene loads, so it is reset to 1 here and
        // again in Start.
        Time.timeScale = 1.0f;
        Application.targetFrameRate = 60;

        CrystalsManager.Initialise(); //当前用户拥有水晶数量
        GooglePGSHelper.Initialise(); //和谷歌登陆有关
        LocalisationManager.Initialise(); //加载文本文件里的游戏信息
        ObjectFinder.Initialise(); //找到游戏里的对象（比如UI、预制体等等）
        // FindComponents fills EventSystem, which the toggle below uses, so it must run first; if
        // no active object is named EventSystem, that toggle throws.
        FindComponents(); //获取某些对象里的组件
        UnlockStartContent(); //解锁游戏里的内容

        // Switching the object off and on runs OnDisable and then OnEnable again on its
        // components.
        EventSystem.gameObject.SetActive(false);
        EventSystem.gameObject.SetActive(true);
        //断开网络
        Networking.Disconnect();

        //处理界面显示
        transform.Find("MenuUI/AdaptivePanel/ButtonMoreGames").gameObject.SetActive(false);
        transform.Find("MenuUI/AdaptivePanel/UpperButtonsPanel/btnSupport").gameObject.SetActive(false);
        transform.Find("MenuUI/AdaptivePanel/UpperButtonsPanel/btnLeaderboard").gameObject.SetActive(false);
        transform.Find("MenuUI/AdaptivePanel/LowerButtonsPanel/btnMultiplayer").gameObject.SetActive(false);
        // The label shows 2 to match the amount the click listener below grants.
        transform.Find("ShopsUI/GetCrystalsUI/AdaptivePanel/Content/Animation/ShopElemAd/ShopItemPanel/plusOneText").GetComponent<Text>().text = "2";


        // Each click while CashCount is above 0 uses one daily reward and adds 2 crystals. For
        // example, with CashCount at 2, two clicks give 4 crystals and the third shows the limit
        // toast, which only appears on Android.
        transform.Find("ShopsUI/GetCrystalsUI/AdaptivePanel/Content/Animation/ShopElemAd").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            if(PlayerPrefs.GetInt("CashCount") > 0) //观看广告视频后奖励玩家2颗钻石
            {
                PlayerPrefs.SetInt("CashCount", PlayerPrefs.GetInt("CashCount") - 1);
                CrystalsManager.ChangeCrystalsCount(2);
            }
            else
            {
                toastText("每日领取次数已达上限，请明日再来领取！");
            }
        });

        // These lines hide the coming-soon button and the lower settings panel, squash the upper
        // settings panel to 70% of its height, and overwrite two button labels.
        transform.Find("LevelSelectUI/AdaptivePanel/LevelSelectPanel/LevelScrollGrid/Content/LevelRow_4/btnComingSoon").gameObject.SetActive(false);
        transform.Find("SettingsUI/AdaptivePanel/SettingsPanel/Content/SettingsPanel/Lower").gameObject.SetActive(false);
        transform.Find("SettingsUI/AdaptivePanel/SettingsPanel/Content/SettingsPanel/Upper").localScale = new Vector3(1f, 0.7f, 1f);
        transform.Find("MenuUI/AdaptivePanel/LowerButtonsPanel/btnArmory/ArmoryText").GetComponent<Text>().text = "军械库";
        transform.Find("MenuUI/AdaptivePanel/LowerButtonsPanel/btnSingleplayer/SingleplayerText").GetComponent<Text>().text = "开始游戏";

        //存储视频广告播放的次数

        string strDate = System.DateTime.Now.ToString("yyyyMMdd");
        // The key is the date as yyyyMMdd, one key a day. The first launch on a day
        // with no such key resets the daily ad rewards to 2 and stores the key, so later launches
        // that day keep the remaining count. Keys from earlier days stay stored.
        if(!PlayerPrefs.HasKey(strDate))
        {
            Debug.Log("sasa保存的日期是：" + strDate);
            PlayerPrefs.SetInt("CashCount", 2);
            PlayerPrefs.SetInt(strDate, 1);
        }

        Debug.Log("sasa剩余的钻石次数：" + PlayerPrefs.GetInt("CashCount"));
    }

    // Use this for initialization
    void Start()
    {
        Time.timeScale = 1;
        StartCoroutine(StartUI());
    }

    #region ::::::::::::::::::::::: Solution - functions :::::::::::::::::::::::



    public void Rate()
    {


    }

    public void ShowMoreGames()
    {


    }

    public void ShowAd(string type) {

    }

    /// <summary>
    /// Fades the image's CanvasGroup linearly over one second: at t = 0.25 the alpha is 0.75. Alpha
    /// is set before t advances, so the last value written stays slightly above 0. An image without
    /// a CanvasGroup makes group null, and the first alpha write throws.
    /// </summary>
    protected IEnumerator ShowFlashEffect(Image image)
    {
        CanvasGroup group = image.GetComponent<CanvasGroup>();

        float t = 0;
        float time = 1;

        while (t<time)
        {
            group.alpha = (time - t) / time;
            t += Time.deltaTime;
            yield return null;
        }



        
    }



    #endregion :::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::



    /// <summary>
    /// Forwards to the first screen of type MenuSettingsUI and stops there; if no screen has that
    /// type, nothing happens.
    /// </summary>
    public override void ShowSignInButton(bool show)
    {

        for (int i = 0; i < uiScreens.Length; i++)
        {
            if (uiScreens[i].screenType == UIScreen.UIScreenType.MenuSettingsUI)
            {
                //显示登陆信息
                uiScreens[i].GetComponent<UIScreenSettings>().ShowSignInButton(show);
                return;
            }
        }
    }

    /// <summary>
    /// Handler for CrystalsManager.OnChangeCrystalsCount. Any positive change closes the crystal
    /// shop, while spending or zero changes are ignored. An exception while closing is caught and
    /// logged so the event keeps running.
    /// </summary>
    public void ShowNotification(int changeCount) {
        if (changeCount > 0) {
            try {
                HideGetCrystalsScreen();

            } catch {
                Debug.Log("Mode change after purchasing failed");
            }
        }
    }


    private void ShowUpdateScreen()
    {
    }



    /// <summary>
    /// 水晶的显示
    /// </summary>
    public void ShowGetCrystalsScreen()
    {
        // Localize runs only when the panel is not already active, so repeated calls neither
        // re-localise nor re-activate it. Moving the experience panel to sibling index 0 makes it
        // render behind its siblings.
        if (!getCrystalsPanel.ScreenActivated)
        {
            getCrystalsPanel.Localize();
            getCrystalsPanel.ActivateScreen();
        }

        //水晶获取面板往菜单面板的上面显示
        getExpPanel.transform.SetSiblingIndex(0);
    }

    /// <summary>
    /// 水晶的隐藏
    /// </summary>
    public void HideGetCrystalsScreen()
    {
        if (getCrystalsPanel.ScreenActivated)
        {
            getCrystalsPanel.DeactivateScreen();
        }
    }

    /// <summary>
    /// 显示获取等级的菜单
    /// </summary>
    public void ShowGetExpScreen()
    {
        if (!getExpPanel.ScreenActivated)
        {
            getExpPanel.Localize();
            getExpPanel.ActivateScreen();
        }

        // Mirrors ShowGetCrystalsScreen by sending the crystal panel to sibling index 0, behind
        // the experience panel.
        getCrystalsPanel.transform.SetSiblingIndex(0);

        // Sets the displayed price to 1000, the amount getMaxLevel charges.
        this.transform.Find("ShopsUI/GetExpUi/AdaptivePanel/Content/Animation/ExpBonusButton2/PricePanel/PriceText").GetComponent<Text>().text = "1000";
    }

    /// <summary>
    /// 显示界面的协程方法
    /// </summary>
    /// <returns></returns>
    private IEnumerator StartUI()
    {
        yield return null;

        //runs Unity's awake and start functions
        yield return null;

        // The network is also disconnected in Awake and OnEnable; this call runs after the two
        // waited frames.
        Networking.Disconnect();

        ChangeMode(UIScreen.UIScreenType.MenuMainUI);

        ShowVersionProblemsInfo();//显示版本过低的提示
    }

    /// <summary>
    /// 我的版本是否过低或者远端版本过低
    /// </summary>
    private void ShowVersionProblemsInfo()
    {
        // The stored value selects the dialog: 0 means no mismatch, 1 means this client is too old
        // and 2 means the server is too old. Any other non-zero value shows nothing but is still
        // cleared below.
        int value = PlayerPrefs.GetInt("ClientsVersionsMismatch", 0); //获取存储的值
        if (value == 0)//版本匹配
        {
            return;
        }
        else if (value == 1)//我的版本是否过低
        {
            LocalisationManager.Initialise(myClientDepricatedPanel.gameObject);
            myClientDepricatedPanel.ActivateScreen();
        }
        else if (value == 2)//远端版本是否过低
        {
            LocalisationManager.Initialise(serverDepricatedPanel.gameObject);
            serverDepricatedPanel.ActivateScreen();
        }
        // Clearing and saving the flag shows each stored mismatch only once.
        PlayerPrefs.SetInt("ClientsVersionsMismatch", 0);
        PlayerPrefs.Save();
    }

    public void Exit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Each finished video ad adds 1 crystal, and because ShowNotification also listens to crystal
    /// changes, this gain closes the crystal shop.
    /// </summary>
    public void videoAdSuccess() {
        CrystalsManager.ChangeCrystalsCount(1);
    }

    public void videoAdFail() {

    }

    public void videoAdSkipped() {

    }

    /// <summary>
    /// On Android this builds an ACTION_SEND intent of type text/plain, with the literal subject
    /// "SUBJECT" and the localised ShareMessageText as body, and starts it on the current activity.
    /// On other platforms it does nothing.
    /// </summary>
    public void Share() {
        if (Application.platform==RuntimePlatform.Android) {
            string shareMessage = LanguageManager.Instance.GetTextValue("ShareMessageText");
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "SUBJECT");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareMessage);
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intentObject);
        }

    }

    /// <summary>
    /// google排行榜
    /// </summary>
    public override void ShowLeaderboard()
    {
        // When the user is not authenticated, a flag is set on GooglePGSHelper and the login
        // screen opens instead of the leaderboard.
        if(Social.Active.localUser.authenticated)
        {
            //显示用户的登陆信息
            Social.ShowLeaderboardUI();
        }
        else
        {
            GooglePGSHelper.ShowLeaderboardAfterLogin = true;
            ChangeMode(UIScreen.UIScreenType.MenuLoginUI);
        }
    }

    /// <summary>
    /// google保存游戏数据到谷歌服务器
    /// </summary>
    public void SaveGameInCloud()
    {
        // When the user is signed in, this syncs with false and returns to the main menu;
        // otherwise it sets SaveAfterLogin and opens the login screen.
        if (Social.localUser.authenticated)
        {
            Debug.Log("PGS Sync Call MenuManager");
            GooglePGSHelper.CloudSynchronise(false);
            ChangeMode(UIScreen.UIScreenType.MenuMainUI);
        }
        else
        {
            GooglePGSHelper.SaveAfterLogin = true;
            ChangeMode(UIScreen.UIScreenType.MenuLoginUI);
        }
    }

    public void ShowGPLoginDialog()
    {
        ChangeMode(UIScreen.UIScreenType.MenuLoginUI);
    }

    /// <summary>
    /// 游戏玩家初始时解锁的内容
    /// </summary>
    private void UnlockStartContent()
    {
        // A missing key reads as 0, so each key is set to 1 only when it is not already unlocked,
        // and existing progress stays untouched. Keys join the prefix and index, so "game_level" +
        // 1 becomes "game_level1". Levels 0 and 1 are granted, along with item 0 of each armory
        // category and weapons 20 and 30.
        if(PlayerPrefs.GetInt("game_level"+1, 0) == 0)
        {
            PlayerPrefs.SetInt("game_level" + 1, 1);
        }

        if (PlayerPrefs.GetInt("game_level" + 0, 0) == 0)
        {
            PlayerPrefs.SetInt("game_level" + 0, 1);
        }

        if(PlayerPrefs.GetInt(ArmoryManager.plUnl + 0,0) == 0)
        {
            PlayerPrefs.SetInt(ArmoryManager.plUnl + 0, 1);
        }

        if (PlayerPrefs.GetInt(ArmoryManager.drUnl + 0, 0) == 0)
        {
            PlayerPrefs.SetInt(ArmoryManager.drUnl + 0, 1);
        }

        if (PlayerPrefs.GetInt(ArmoryManager.wpUnl + 0, 0) == 0)
        {
            PlayerPrefs.SetInt(ArmoryManager.wpUnl + 0, 1);
        }

        if (PlayerPrefs.GetInt(ArmoryManager.wpUnl + 20, 0) == 0)
        {
            PlayerPrefs.SetInt(ArmoryManager.wpUnl + 20, 1);
        }

        if (PlayerPrefs.GetInt(ArmoryManager.wpUnl + 30, 0) == 0)
        {
            PlayerPrefs.SetInt(ArmoryManager.wpUnl + 30, 1);
        }
        if (PlayerPrefs.GetInt(ArmoryManager.mwUnl + 0, 0) == 0)
        {
            PlayerPrefs.SetInt(ArmoryManager.mwUnl + 0, 1);
        }

        if (PlayerPrefs.GetInt(ArmoryManager.mtUnl + 0, 0) == 0)
        {
            PlayerPrefs.SetInt(ArmoryManager.mtUnl + 0, 1);
        }

        if (PlayerPrefs.GetInt(ArmoryManager.peUnl + 0, 0) == 0)
        {
            PlayerPrefs.SetInt(ArmoryManager.peUnl + 0, 1);
        }

        // One Save flushes all the unlocks written above.
        PlayerPrefs.Save();
    }

    #region ::::::::::::::::::::::: Unity stuff :::::::::::::::::::::::


    /// <summary>
    /// The subscriptions here are paired with eventsUnSubscribe in OnDisable, so the static events
    /// do not keep calling a disabled manager.
    /// </summary>
    private void OnEnable()
    {
        eventsSubscribe();
        //断开网络
        Networking.Disconnect();
    }

    private void OnDisable()
    {
        eventsUnSubscribe();
        // Stops StartUI and any running escape cooldown when the menu is disabled.
        StopAllCoroutines();
    }

    private void eventsSubscribe()
    {
        AdManager.onVideoAdShowFinished += videoAdSuccess;
        CrystalsManager.OnChangeCrystalsCount += ShowNotification;
    }

    
    private void eventsUnSubscribe()
    {
        AdManager.onVideoAdShowFinished -= videoAdSuccess;
        CrystalsManager.OnChangeCrystalsCount -= ShowNotification;

    }

    private void Update()
    {
        // escapeCooldown stops one press from being handled on several frames while the key is
        // held. Open dialogs close first, then the main menu exits, and any other screen returns to
        // the default one.
        if (Input.GetKey(KeyCode.Escape) && !escapeCooldown) //返回键的控制
        {
            if (singleScreens.Count > 0) //存在消息框
            {
                CloseLastSingleScreen(); //关闭消息框
            }
            else if(activeUiScreen.screenType == defaultScreen) //游戏主菜单
            {
                // Android exits through its bridge; elsewhere the application quits.
                if (Application.platform == RuntimePlatform.Android)
                {
                    AndroidJavaClass ajc = new AndroidJavaClass("org.roid.sharp.ILBridge");
                    AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
                    ajc.CallStatic("exit", activity);
                }
                else
                {
                    Exit();
                }
            }
            else //其他界面
            {
                GoToDefaultScreen(); //退到游戏主菜单
            }
            // The cooldown starts after every handled press, whichever branch ran.
            StartCoroutine(EscapeCooldownCor());
        }
    }

    #endregion ::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::



    #region ::::::::::::::::::::::: In-app purchase stuff :::::::::::::::::::::::



    private void OnApplicationQuit()
    {
    }



    #endregion :::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::



    #region ::::::::::::::::::::::: Background stuff :::::::::::::::::::::::



    public void OnApplicationPause(bool paused)
    {
    }



    #endregion :::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::



    /// <summary>
    /// Base components are found first. GameObject.Find only sees active objects, and clickSource
    /// must be an AudioSource on this same object.
    /// </summary>
    protected override void FindComponents()
    {
        base.FindComponents();

        EventSystem = GameObject.Find("EventSystem");

        adManager = FindObjectOfType<AdManager>();

        clickSource = transform.GetComponent<AudioSource>();
    }


    /// <summary>
    /// 迭代显示父对象的子对象
    /// </summary>
    /// <param name="parent"></param>
    public void OnShowChild(Transform parent) {
        // Walks the hierarchy depth-first, logging each child before recursing into it.
        for (int i=0;i< parent.childCount;i++) {
            Debug.Log("父对象的名字是" + parent.name + "子对象的名字是" + parent.GetChild(i).name);
            OnShowChild(parent.GetChild(i));
        }
    }

    /// <summary>
    /// Falls back to a scene search when no instance was constructed; it returns null if the scene
    /// has no MenuManager.
    /// </summary>
    public static MenuManager getInstance()
    {
        if (instance == null)
        {
            instance = (MenuManager)FindObjectOfType(typeof(MenuManager));
        }
        return instance;
    }

    //获取免费水晶
    public void getFreeDiamond() {
        // Grants 20 crystals on every call, since this method has no daily limit.
        Debug.Log("获取免费水晶");
        toastText("恭喜获得20水晶！");
        CrystalsManager.ChangeCrystalsCount(20);
    }

    //获取最大等级
    public void getMaxLevel() {
        Debug.Log("获取最大等级");
        // With fewer than 1000 crystals the player is sent to the crystal shop instead. The
        // crystals are taken before experience is set to the maximum.
        if (CrystalsManager.GetCrystalsCount() >= 1000)
        {
            // The negative change is ignored by ShowNotification, so the crystal shop does not
            // close here.
            CrystalsManager.ChangeCrystalsCount(-1000);
            CrystalsManager.SetExperienceCount(ExperienceVisualizer.GetMaxExpCount(), true); 
            ArmoryManager armoryManager = ObjectFinder.GetArmorymanager();
            if (armoryManager != null)
            {
                armoryManager.ReselectItem();
            }
            //处理玩家获取到经验值时的界面显示情况
            UISingleScreenExpShop.ReinitializePanel();
        }
        else {
            ShowGetCrystalsScreen();
        }
    }

    /// <summary>
    /// The argument is turned into text with ToString, so any object can be passed.
    /// </summary>
    private void toastText(object str)
    {
        // The toast is an Android one; elsewhere nothing is shown.
        if (Application.platform != RuntimePlatform.Android) return;
        //获取当前活动实例
        AndroidJavaObject unityActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass Toast = new AndroidJavaClass("android.widget.Toast");
        //获取activity applicationcontext
        AndroidJavaObject context = unityActivity.Call<AndroidJavaObject>("getApplicationContext");
        //// Java 代码注解：允许在创建对话框的线程之外的线程创建信息提示。不通过run方法实现toast.show()会报java.lang.RuntimeException: Can't create handler inside thread that has not called Looper.prepare()错误
        unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            // makeText takes a CharSequence, so the text is wrapped as a java.lang.String; context
            // and Toast are captured from the enclosing call.
            AndroidJavaObject charSequence = new AndroidJavaObject("java.lang.String", str.ToString());
            Toast.CallStatic<AndroidJavaObject>("makeText", context, charSequence, Toast.GetStatic<int>("LENGTH_SHORT")).Call("show");
        }));
    }

    //显示所有对象上的文本内容
    private void OnShowText(Transform parent)
    {
        // GetComponentsInChildren includes the parent's own Text but skips inactive objects.
        Text[] allTextArray = parent.transform.GetComponentsInChildren<Text>();
        //获取每个对象上挂载的text(Text类、bool类、Component类、GameObject类......)
        for (int i=0;i< allTextArray.Length;i++) {
            Debug.Log("字体父对象的名字是："+allTextArray[i].transform.parent.name+ "字体的名字是：" + allTextArray[i].transform.name + "字体是" + allTextArray[i].text);
        }
    }

}
