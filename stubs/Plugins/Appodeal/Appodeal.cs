// Stand-in for the Appodeal ads plug-in: a rewarded video is always ready after initialize and plays out on the next frame.
using System.Collections;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Common
{
    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded(bool precache);
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(double amount, string name);
        void onRewardedVideoClosed(bool finished);
    }

    public interface IPermissionGrantedListener
    {
        void writeExternalStorageResponse(int result);
        void accessCoarseLocationResponse(int result);
    }
}

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        public const int REWARDED_VIDEO = 128;

        static IRewardedVideoAdListener listener;
        static bool loaded;
        static Runner runner;

        /// <summary>
        /// Empty in this stub. The plug-in asks Android for these permissions and reports each
        /// answer to the listener.
        /// </summary>
        public static void requestAndroidMPermissions(IPermissionGrantedListener permissionListener) { }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener rewardedListener) { listener = rewardedListener; }

        public static void disableLocationPermissionCheck() { }

        public static void disableWriteExternalStoragePermissionCheck() { }

        public static void setAutoCache(int adTypes, bool autoCache) { }

        public static void disableNetwork(string network) { }

        public static void initialize(string appKey, int adTypes, bool hasConsent)
        {
            Debug.Log("Appodeal: initialized, consent " + hasConsent);
            if ((adTypes & REWARDED_VIDEO) == 0 || loaded) return;
            // Unlike the plug-in, no ad is fetched here. A rewarded video counts as loaded at
            // once, and each show reports a fixed reward of 1.
            loaded = true;
            Listener()?.onRewardedVideoLoaded(false);
        }

        public static bool isLoaded(int adTypes)
        {
            return (adTypes & REWARDED_VIDEO) != 0 && loaded;
        }

        public static bool show(int adTypes)
        {
            if (!isLoaded(adTypes)) return false;
            loaded = false;
            if (runner == null)
            {
                var go = new GameObject("AppodealStandIn");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            runner.StartCoroutine(Play());
            return true;
        }

        static IRewardedVideoAdListener Listener()
        {
            return listener is Object o && !o ? null : listener;
        }

        static IEnumerator Play()
        {
            yield return null;
            Listener()?.onRewardedVideoShown();
            Listener()?.onRewardedVideoFinished(1, "reward");
            Listener()?.onRewardedVideoClosed(true);
            loaded = true;
            Listener()?.onRewardedVideoLoaded(false);
        }

        class Runner : MonoBehaviour { }
    }
}
