/*
 * Startup component that loads the "menu" scene, then initialises Appodeal with auto-cached
 * rewarded video, passing the stored GDPR consent.
 */
using UnityEngine;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

public class AutoSceneLoader : MonoBehaviour
{
    void Start()
    {
        SceneLoader.LoadLevel("menu");
        InitializeAds();
    }

    public void InitializeAds()
    {
        // The stored int is cast to the consent enum; a missing key gives 0, and only the accepted
        // status counts as consent.
        GDPRmanager.ConsentStatus consentStatus = (GDPRmanager.ConsentStatus)PlayerPrefs.GetInt(GDPRmanager.GDPRConsentKey, 0);
        bool hasConsent = consentStatus == GDPRmanager.ConsentStatus.accepted;

        Appodeal.disableLocationPermissionCheck();
        Appodeal.disableWriteExternalStoragePermissionCheck();
        Appodeal.setAutoCache(Appodeal.REWARDED_VIDEO, true);

        // Three ad networks are turned off by name before initialisation.
        Appodeal.disableNetwork("ogury");
        Appodeal.disableNetwork("inmobi");
        Appodeal.disableNetwork("vungle");

        Debug.Log("Inintialize Appodeal on first start of StartScene with consent status " + consentStatus + ", hasConsent value is: " + hasConsent);
        Appodeal.initialize(AdManager.appKey, Appodeal.REWARDED_VIDEO, hasConsent);
    }
}
