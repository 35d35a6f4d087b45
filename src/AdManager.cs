/*
 * Wraps the Appodeal rewarded-video SDK and relays its callbacks as static events. Awake requests
 * Android permissions and publishes the static instance, and Start registers this object for
 * rewarded-video callbacks. Initialize configures the SDK and starts it with a personalisation
 * flag taken from GDPR consent; ReInitialize repeats that through the instance. ShowVideoAds
 * clears adIsFinished before a show and onRewardedVideoFinished sets it. The bool close callback
 * starts a half-second realtime cooldown, after which onVideoAdShowFinished fires only if the
 * reward flag was set, while a skipped close also raises onVideoAdShowSkipped at once.
 */
using System.Collections;
using SmartLocalization;
using UnityEngine;
using AppodealAds.Unity.Api;
using UnityEngine.UI;
using AppodealAds.Unity.Common;

public class AdManager : MonoBehaviour, AppodealAds.Unity.Common.IRewardedVideoAdListener, AppodealAds.Unity.Common.IPermissionGrantedListener
{
    public static string appKey = "YOUR_APPODEAL_APP_KEY";
    /// <summary>
    /// Cleared before each show and again after the finished event is raised, so a reward counts
    /// only for the show it followed.
    /// </summary>
    private bool adIsFinished;
    public delegate void videoAdShowFinished();
    public static event videoAdShowFinished onVideoAdShowFinished;
    public delegate void videoAdShowFailed();
    public static event videoAdShowFailed onVideoAdShowFailed;
    public delegate void videoAdShowSkipped();
    public static event videoAdShowFailed onVideoAdShowSkipped;
    public delegate void videoAdLoaded(bool loaded);
    public static event videoAdLoaded onVideoAdLoaded;

    /// <summary>
    /// Set to the most recent AdManager to run Awake; ReInitialize does nothing while it is null.
    /// </summary>
    public static AdManager instance { get; private set; }

    private Text testText;

    private void Awake()
    {
        Appodeal.requestAndroidMPermissions(this);//FIRST Check acces to phone data

        instance = this;
    }
    
    private void Start()
    {
        Appodeal.setRewardedVideoCallbacks(this);
    }

    private GDPRmanager.ConsentStatus consentStatus;

	// Start Appodeal SDKs, sets GDPR consent status, disable permission dialog, disable networks, enables auto video loading
    public void Initialize()
    {
        consentStatus = GDPRmanager.GetAdConcentStatus();
        // Only an accepted status gives personalised ads; every other status initializes without
        // them.
        bool personalisedBannerAd = consentStatus == GDPRmanager.ConsentStatus.accepted;

        Appodeal.disableLocationPermissionCheck();
        Appodeal.disableWriteExternalStoragePermissionCheck();
        Appodeal.setAutoCache(Appodeal.REWARDED_VIDEO, true);
        Appodeal.disableNetwork("ogury");
        Appodeal.disableNetwork("inmobi");
        Appodeal.disableNetwork("vungle");
        Debug.Log("Inintialize Appodeal with concent status: " + consentStatus);
        // The settings above are applied before this call, and only the rewarded-video ad type is
        // requested.
        Appodeal.initialize(appKey, Appodeal.REWARDED_VIDEO, personalisedBannerAd);
    }

    public void ShowVideoAds()
    {
        // With no loaded video the call does nothing and raises no event; VideoIsLoaded lets
        // callers check first.
        if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
        {
            // Consent is read again from PlayerPrefs rather than reused from Initialize, so an
            // answer saved since initialization is used.
            consentStatus = (GDPRmanager.ConsentStatus)PlayerPrefs.GetInt(GDPRmanager.GDPRConsentKey);

            // With unknown consent the dialog is shown instead of the video, so the caller has to
            // call ShowVideoAds again afterwards.
            if (consentStatus == GDPRmanager.ConsentStatus.unknown)
            {
                GDPRmanager.ShowGDPRConcentDialog();
                return;
            }

            adIsFinished = false;
            Appodeal.show(Appodeal.REWARDED_VIDEO);
        }
    }
    
    public void writeExternalStorageResponse(int result)
    {
        // Result 0 counts as granted and any other value as refused; both permission responses
        // only log.
        if (result == 0)
        {
            Debug.Log("WRITE_EXTERNAL_STORAGE permission granted");
        }
        else
        {
            Debug.Log("WRITE_EXTERNAL_STORAGE permission grant refused");
        }
    }

    public void accessCoarseLocationResponse(int result)
    {
        if (result == 0)
        {
            Debug.Log("ACCESS_COARSE_LOCATION permission granted");
        }
        else
        {
            Debug.Log("ACCESS_COARSE_LOCATION permission grant refused");
        }
    }

    public void onRewardedVideoFailedToLoad()
    {
        Debug.Log("Rewarded Video failed");
        if (onVideoAdLoaded != null) onVideoAdLoaded(false);
    }

    public void onRewardedVideoShown()
    {
        Debug.Log("Rewarded Video opened");
    }

    /// <summary>
    /// Left empty; close handling is in the overload that takes the finished flag.
    /// </summary>
    public void onRewardedVideoClosed()
    {
    }

    public void onRewardedVideoClosed(bool finished)
    {
        Debug.Log("Rewarded Video closed");
        // A skipped close raises the skipped event immediately but still falls through to
        // VideoAdSuccess, whose cooldown raises the finished event only if a reward set
        // adIsFinished.
        if (!finished)
        {
            if (onVideoAdShowSkipped!=null)
            {
                onVideoAdShowSkipped();
            }
        }

        VideoAdSuccess();
    }

    public void onRewardedVideoLoaded(bool precache)
    {
        // The precache flag is ignored; every load reports true to subscribers.
        if (onVideoAdLoaded != null) onVideoAdLoaded(true);
    }

    public void onRewardedVideoFinished(double amount, string name)
    {
        Debug.Log("Rewarded Video Reward: " + amount + " " + name);
        adIsFinished = true;
    }

    /// <summary>
    /// Prevents a second cooldown from starting while one runs, so further close callbacks inside
    /// the half-second window are dropped.
    /// </summary>
    private bool cooldownCor;

    void VideoAdSuccess()
    {
        if (!cooldownCor)
        {
            cooldownCor = true;
            StartCoroutine(CooldownCor());
        }
    }
    
    public bool VideoIsLoaded()
    {
        return Appodeal.isLoaded(Appodeal.REWARDED_VIDEO);
    }
    
    private IEnumerator CooldownCor()
    {
        // Realtime makes the wait half a second of wall time whatever Time.timeScale is; a close
        // at 10.0 s is handled on the first frame after 10.5 s.
        var ende = Time.realtimeSinceStartup + 0.5f;

        while (Time.realtimeSinceStartup <= ende)
        {      
            yield return null;
        }

        // The delay lets a reward callback that arrives up to half a second after the close still
        // be counted.
        if(adIsFinished)
        {
            if (onVideoAdShowFinished != null)
            {
                onVideoAdShowFinished();
            }
            adIsFinished = false;
        }

        cooldownCor = false;
    }

    public static void ReInitialize()
    {
        if (instance != null)
        {
            instance.Initialize();
        }
    }

}
