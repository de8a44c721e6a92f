/*
 * Shows Appodeal interstitial ads and rewarded videos, gating each on server-sent AdParameters, on
 * timing and on platform. Start claims a single static instance, subscribes to CoreManager and
 * ClientManager events, initializes Appodeal with this component as callback listener, and starts
 * a coroutine that polls reward readiness. SDK callbacks pass through OnAdInterstitial and
 * OnAdReward, which clear the onShowRandom and onShowReward flags. Clearing onShowReward after a
 * view stores a reward count and Unix time in PlayerPrefs, and IsRewardReady reads them back to
 * cap rewards per time window. In the editor or on PC no SDK ad is shown: a reward is requested at
 * once and random ads close immediately.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using CALVENEX.Networking;

using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

namespace CALVENEX
{
    public class AdManager : MonoBehaviour, IRewardedVideoAdListener, IInterstitialAdListener
    {
        /// <summary>
        /// Passed to Appodeal.setTesting in Start.
        /// </summary>
        [SerializeField]
        private bool test;

        /// <summary>
        /// PlayerPrefs keys for the number of reward views counted in the current window and the
        /// Unix time of the last one; the time is stored as a string and parsed back as a long.
        /// </summary>
        private const string countKey = "ad_count";
        private const string lastAdKey = "last_ad";

        /// <summary>
        /// Time.time of the last random ad; Start overwrites this with minus the configured period.
        /// </summary>
        private static float lastRandomAd = -3600f;
        private static float lastRewardAd = -3600f;

        private static AdManager _instance;

        private static bool _onShowRandom;
        private static bool _onShowReward;

        private static bool _isRewardReady;
        /// <summary>
        /// The setter raises onRewardReadyChanged only on a real change, so the 5-second poll does
        /// not notify listeners on every tick.
        /// </summary>
        public static bool isRewardReady
        {
            get { return _isRewardReady; }
            private set
            {
                if (isRewardReady != value)
                {
                    _isRewardReady = value;
                    onRewardReadyChanged?.Invoke();
                }
            }
        }

        private static AdManager instance
        {
            get { return _instance; }
            set { _instance = value; }
        }

        /// <summary>
        /// Checked only by IsRandomReady; reward videos ignore this profile and memory gate.
        /// </summary>
        private static bool seeAd { get { return !CoreManager.profile.blockAds && !TechManager.lowMemory; } }

        /// <summary>
        /// The setter raises onReward only when the value changes, and records a view only on a
        /// true-to-false transition.
        /// </summary>
        public static bool onShowReward
        {
            get { return _onShowReward; }
            private set
            {
                bool closed = _onShowReward && !value;
                if (value != _onShowReward)
                {
                    _onShowReward = value;
                    onReward?.Invoke();
                }
                // Counts only when a shown reward ad closes, so the finished and closed callbacks
                // of one view count it once.
                if (closed)
                {
                    int count = GetAdCount();
                    long last = GetLastAd();

                    // The window runs from the last counted view: with maxRewardTime 3600, a view
                    // 4000 s after the previous one resets count to 1, while one 100 s after with
                    // count 2 makes it 3.
                    if (CoreManager.GetUnixTime() - last > AdParameters.maxRewardTime)
                        count = 1;
                    else
                        count++;

                    PlayerPrefs.SetInt(countKey, count);
                    PlayerPrefs.SetString(lastAdKey, CoreManager.GetUnixTime().ToString());

                    lastRewardAd = Time.time;
                }
            }
        }

        /// <summary>
        /// Unlike onShowReward, this setter raises onRandom on every assignment, and setting false
        /// restamps lastRandomAd so the period is measured from when the ad ended.
        /// </summary>
        public static bool onShowRandom
        {
            get { return _onShowRandom; }
            private set
            {
                _onShowRandom = value;

                if (value == false)
                {
                    Logger.Log("AdManager: set last random ad.");
                    lastRandomAd = Time.time;
                }

                onRandom?.Invoke();
            }
        }

        public static System.Action onRandom;
        public static System.Action onReward;
        public static System.Action onSuccessReward;
        public static System.Action onTime;
        public static System.Action onRewardReadyChanged;

        /// <summary>
        /// Does nothing unless IsRewardReady passes; the flag is raised before showing so
        /// SuccessReward, which requires it, can grant the reward.
        /// </summary>
        public static void ShowRewardVideo()
        {
            if (IsRewardReady())
            {
                onShowReward = true;

                if (TechManager.isEditor || TechManager.platformType == PlatformType.pc)
                {
                    Logger.Log("AdManager: closing reward ad on standalone.");
                    // onShowReward is true here, so SuccessReward asks the server for chips;
                    // clearing the flag next then records the view in PlayerPrefs.
                    SuccessReward(false);
                    onShowReward = false;

                    return;
                }

                if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
                {
                    Logger.Log("AdManager: showing reward ad.");
                    Appodeal.show(Appodeal.REWARDED_VIDEO);
                }
                else
                    onShowReward = false;
            }
        }

        /// <summary>
        /// Runs when the server sends ad configuration; the new values apply from the next
        /// readiness check, and lastRandomAd is not recomputed.
        /// </summary>
        void OnAdConfig(Packet packet)
        {
            AdParameters.randomPeriod = packet.GetInt("random_ad_period");
            AdParameters.rewardPeriod = packet.GetInt("reward_ad_period");
            AdParameters.maxRewardCountInTime = packet.GetInt("max_reward_count");
            AdParameters.maxRewardTime = packet.GetInt("max_reward_time");
            AdParameters.enableAds = packet.GetBool("enable_ads");

            Logger.Log("AdManager: updated ad config. Random period: " + AdParameters.randomPeriod +
                ", reward period: " + AdParameters.rewardPeriod + ", reward count: " + AdParameters.maxRewardCountInTime + 
                ", reward time: " + AdParameters.maxRewardTime + ", enable ads: " + AdParameters.enableAds);
        }

        /// <summary>
        /// Resumes the Appodeal SDK whenever the application regains focus.
        /// </summary>
        void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
                AppodealAds.Unity.Api.Appodeal.onResume();
        }

        private static long GetLastAd()
        {
            // The default "0" means no view recorded, so the elapsed time equals the current Unix
            // time and exceeds any realistic maxRewardTime.
            string dateString = PlayerPrefs.GetString(lastAdKey, "0");
            return long.Parse(dateString);
        }

        private static int GetAdCount()
        {
            return PlayerPrefs.GetInt(countKey, 0);
        }

        /// <summary>
        /// With maxRewardCountInTime 3 and maxRewardTime 3600: count 2 returns true; count 3
        /// returns true only once more than 3600 s have passed since the last view. If either
        /// parameter is zero or negative, only the elapsed-time test applies.
        /// </summary>
        private static bool IsRewardReady()
        {
            bool result = AdParameters.enableAds && (TechManager.isEditor || TechManager.platformType == PlatformType.pc || Appodeal.isLoaded(Appodeal.REWARDED_VIDEO));
            if (!result)
                return result;

            int count = GetAdCount();
            long last = GetLastAd();

            if (count < AdParameters.maxRewardCountInTime && AdParameters.maxRewardCountInTime > 0 && AdParameters.maxRewardTime > 0)
                return true;

            return (CoreManager.GetUnixTime() - last > AdParameters.maxRewardTime);
        }

        private static bool IsRandomReady()
        {
            // With randomPeriod 300 and lastRandomAd 100, Time.time 450 gives 350 > 300, so an ad
            // may show if one is loaded or the platform is editor or PC.
            return AdParameters.enableAds && seeAd && Time.time - lastRandomAd > AdParameters.randomPeriod && (TechManager.isEditor || TechManager.platformType == PlatformType.pc || Appodeal.isLoaded(Appodeal.INTERSTITIAL));
        }

        /// <summary>
        /// Polls because an ad can finish loading, or the time window can expire, without a
        /// callback that refreshes readiness; a single WaitForSeconds is reused each loop.
        /// </summary>
        System.Collections.IEnumerator CheckReward()
        {
            WaitForSeconds t = new WaitForSeconds(5f);

            while (true)
            {
                isRewardReady = IsRewardReady();
                yield return t;
            }
        }

        void Start()
        {
            // The first AdManager to start becomes the instance; a later one removes only this
            // component, not its GameObject.
            if (instance == null)
            {
                instance = this;

                CoreManager.onTable += OnTable;

                ClientManager.onAdConfig += OnAdConfig;
                ClientManager.onRewardChips += OnReward;

                // Negative seeds make Time.time minus the seed exceed the period as soon as
                // Time.time is above zero, so the first ad is not held back.
                lastRandomAd = -AdParameters.randomPeriod;
                lastRewardAd = -AdParameters.rewardPeriod;

                // Callbacks are registered right after initialization, and the coroutine is
                // started only for the instance.
                Appodeal.initialize(AdParameters.appodealId, Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO);
                Appodeal.setTesting(test);
                Appodeal.setRewardedVideoCallbacks(this);
                Appodeal.setInterstitialCallbacks(this);

                StartCoroutine(CheckReward());

                Logger.Log("AdManager: initialized. Test: " + test);
            }
            else if (instance != this)
                Destroy(this);
        }

        /// <summary>
        /// Removes the subscriptions made in Start so a disabled manager stops reacting to table
        /// and server events.
        /// </summary>
        void OnDisable()
        {
            CoreManager.onTable -= OnTable;
            ClientManager.onAdConfig -= OnAdConfig;
            ClientManager.onRewardChips -= OnReward;
        }

        /// <summary>
        /// Handles the CoreManager table event and shows a random ad only when the player is
        /// outside a table and signed in.
        /// </summary>
        void OnTable()
        {
            if (!CoreManager.inTable && CoreManager.inAccount && IsRandomReady())
            {
                Logger.Log("AdManager: showing random ad on MainScreen.");
                ShowRandom();
            }
        }

        void ShowRandom()
        {
            onShowRandom = true;

            // Stamped before the attempt as well, so a failed or skipped show still starts the
            // waiting period.
            lastRandomAd = Time.time;

            if (TechManager.isEditor || TechManager.platformType == PlatformType.pc)
            {
                Logger.Log("AdManager: not showing random ad on standalone.");
                onShowRandom = false;
            }
            else if (Appodeal.isLoaded(Appodeal.INTERSTITIAL))
            {
                Logger.Log("AdManager: showing interstitial ad.");
                Appodeal.show(Appodeal.INTERSTITIAL);
            }
            else
                onShowRandom = false;
        }

        /// <summary>
        /// Requests chips from the server; a click grants even when no reward ad is marked as
        /// showing. The answer arrives through ClientManager.onRewardChips into OnReward.
        /// </summary>
        private static void SuccessReward(bool click)
        {
            if (onShowReward || click)
            {
                Logger.Log("AdManager: success reward. Click: " + click + ". Sending message to server.");
                ClientManager.GetAdChips(CoreManager.profile.id, click);
            }
        }

        /// <summary>
        /// Sends the failure text plus the client version only when failed-ad reporting is enabled
        /// and the client is connected.
        /// </summary>
        private static void ReportAdFail(string msg)
        {
            if (DebugParameters.writeFailedAds && ClientManager.connected)
            {
                Logger.Log("AdManager: reporting ad error [" + msg + "] to server.");
                ClientManager.AdFail(CoreManager.profile.id, msg + " " + ServiceParameters.version);
            }
        }

        /// <summary>
        /// Server answer to GetAdChips; onSuccessReward fires only when the server reports success.
        /// </summary>
        private void OnReward(bool success, long chips)
        {
            Logger.Log("AdManager: onReward result: " + success + ". Chips: " + chips);

            if (success)
                onSuccessReward?.Invoke();
        }

        private System.Collections.IEnumerator DelayCor(System.Action action, float delay)
        {
            yield return new WaitForSeconds(delay);
            action?.Invoke();
        }

        /// <summary>
        /// Relies on instance, so it works only after Start has set it.
        /// </summary>
        private static void Delay(System.Action action, float delay)
        {
            instance.StartCoroutine(instance.DelayCor(action, delay));
        }

        /// <summary>
        /// The listener methods translate Appodeal callbacks into AdResult values for the two
        /// static handlers.
        /// </summary>
        public void onRewardedVideoLoaded()
        {
            OnAdReward(AdResult.Loaded);
        }

        public void onRewardedVideoFailedToLoad()
        {
            OnAdReward(AdResult.FailedToLoad);
        }

        public void onRewardedVideoShown()
        {
        }

        /// <summary>
        /// A finished view goes through the Rewarded path, which grants and clears the flag; the
        /// following Closed callback then finds it already false, so the view is neither granted
        /// nor counted again.
        /// </summary>
        public void onRewardedVideoFinished(int amount, string name)
        {
            OnAdReward(AdResult.Rewarded);
        }

        public void onRewardedVideoClosed(bool finished)
        {
            OnAdReward(AdResult.Closed);
        }

        public void onInterstitialLoaded(bool isPrecache)
        {
            OnAdInterstitial(AdResult.Loaded);
        }

        public void onInterstitialFailedToLoad()
        {
            OnAdInterstitial(AdResult.FailedToLoad);
        }

        public void onInterstitialShown()
        {
        }

        public void onInterstitialClosed()
        {
            OnAdInterstitial(AdResult.Closed);
        }

        public void onInterstitialClicked()
        {
            // A click on an interstitial is treated like leaving the app and ends the random-ad
            // state.
            OnAdInterstitial(AdResult.LeavedApp);
        }

        /// <summary>
        /// Closed, LeavedApp and Rewarded all end the random ad; a load failure is only reported.
        /// </summary>
        private static void OnAdInterstitial(AdResult result, string error = "")
        {
            Logger.Log("AdManager: interstitial AdMob result: " + result.ToString() + ". " + error);

            switch (result)
            {
                case AdResult.FailedToLoad:
                    ReportAdFail("[INTERSTITIAL]: " + error);
                    break;
                case AdResult.Loaded:
                    break;
                case AdResult.Closed:
                    onShowRandom = false;
                    break;
                case AdResult.LeavedApp:
                    onShowRandom = false;
                    break;
                case AdResult.Rewarded:
                    onShowRandom = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// LeavedApp grants with click set to true, Rewarded with false; readiness is refreshed at
        /// the end so listeners need not wait for the next poll.
        /// </summary>
        private static void OnAdReward(AdResult result, string error = "")
        {
            Logger.Log("AdManager: reward AdMob result: " + result.ToString() + ". " + error);

            switch (result)
            {
                case AdResult.FailedToLoad:
                    ReportAdFail("[REWARD]: " + error);
                    break;
                case AdResult.Loaded:
                    break;
                case AdResult.Closed:
                    onShowReward = false;
                    break;
                case AdResult.LeavedApp:
                    SuccessReward(true);
                    onShowReward = false;
                    break;
                case AdResult.Rewarded:
                    SuccessReward(false);
                    onShowReward = false;
                    break;
                default:
                    break;
            }

            isRewardReady = IsRewardReady();
        }
    }
}
