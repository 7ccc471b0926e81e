/*
 * Stand-in for the app's Android (Java) side that the scripts reach as UnityPlayer.currentActivity:
 * ads, billing, the daily reminder, permissions, analytics and the CMS. There is no device, ad network,
 * store or server here. Each call answers as the Java side does, through UnitySendMessage to the
 * objects named ZenvirixCMS and ZenvirixAndroidInApps, at the end of the frame (before the scripts'
 * WaitForEndOfFrame coroutines resume), as the phone's messages arrive. Billing answers unpaid
 * and owns nothing. Settings (environment variables): GAME_ADS_FILL (1: ads fill, 0: they don't),
 * GAME_NOTIFICATION_CLICKED (1: the app was opened from the reminder; the launch's first ask answers
 * true), GAME_PERMISSION (GRANTED or DENIED), GAME_SERVER_VALUE (what getValueFromServer returns).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.unity3d.player
{
    public static class UnityPlayer
    {
        public static bool adsFill = Setting("GAME_ADS_FILL", "1") != "0";
        public static bool notificationClicked = Setting("GAME_NOTIFICATION_CLICKED", "0") == "1";
        public static string permissionAnswer = Setting("GAME_PERMISSION", "GRANTED");
        public static string serverValue = Setting("GAME_SERVER_VALUE", "1");

        /// <summary>
        /// Stays null until Launch runs. In an Android build, Unity sets this field to the running
        /// activity itself.
        /// </summary>
        public static UnityPlayerActivity currentActivity;
        static readonly Queue<string[]> messages = new Queue<string[]>();

        static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        /// <summary>The device starts the app's activity; it answers the scripts from then on.</summary>
        public static void Launch()
        {
            currentActivity = new UnityPlayerActivity();
            messages.Clear();
            Host.OnFrame += currentActivity.Tick;
            Host.OnEndOfFrame += Deliver;
        }

        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            messages.Enqueue(new[] { objectName, methodName, message });
        }

        static void Deliver()
        {
            while (messages.Count > 0)
            {
                string[] m = messages.Dequeue();
                GameObject target = GameObject.Find(m[0]);
                if (target == null) Host.Print("[Java] UnitySendMessage: no object " + m[0]);
                else target.SendMessage(m[1], m[2]);
            }
        }
    }

    public class UnityPlayerActivity
    {
        const string CMS = "ZenvirixCMS";
        const string InApps = "ZenvirixAndroidInApps";

        public static readonly string[] products = { "remove_ads", "double_experience", "special_collection", "unlock_accessories", "unlock_all_items", "unlock_hair_salon", "unlock_wardrobe" };
        static readonly string[] prices = { "$1.99", "$0.99", "$2.99", "$1.99", "$4.99", "$1.99", "$1.99" };

        public readonly Dictionary<int, string> notifications = new Dictionary<int, string>();
        public readonly List<string> calls = new List<string>();
        public bool adsRemoved;
        bool billingReady, cmsReady, notificationAsked;
        const float BannerRefresh = 10f;
        float bannerHiddenAt = -1f;

        bool AdsReady { get { return UnityPlayer.adsFill && !adsRemoved; } }

        void Record(string call)
        {
            calls.Add(call);
            Host.Print("[Java] " + call);
        }

        static void Send(string objectName, string method, string message) { UnityPlayer.UnitySendMessage(objectName, method, message); }

        // Billing and the CMS report that they are ready once their objects are up.
        internal void Tick()
        {
            if (!billingReady && GameObject.Find(InApps) != null)
            {
                billingReady = true;
                Send(InApps, "OnInAppLoad", "1#Billing ready");
                List<string> list = new List<string>();
                for (int i = 0; i < products.Length; i++) list.Add(products[i] + "#" + prices[i] + "#false");
                Send(InApps, "PriceForAllInApps", string.Join("!", list));
            }
            if (!cmsReady && GameObject.Find(CMS) != null)
            {
                cmsReady = true;
                Send(CMS, "OnCMSReady", "true");
            }
            if (bannerHiddenAt >= 0f && Time.realtimeSinceStartup - bannerHiddenAt >= BannerRefresh)
            {
                bannerHiddenAt = -1f;
                if (AdsReady) Send(CMS, "OnBannerAvailability", "Available#1");
            }
        }

        public void IsBannerAvailable(string id)
        {
            Record("IsBannerAvailable(" + id + ")");
            Send(CMS, "BannerStatus", AdsReady ? "Ready" : "NotReady");
        }

        public void ShowBanner(string id)
        {
            Record("ShowBanner(" + id + ")");
            bannerHiddenAt = -1f;
            if (AdsReady) Send(CMS, "OnBannerShown", id);
            else if (!adsRemoved) Send(CMS, "OnBannerAvailability", "Unavailable#" + id);
        }

        // A hidden banner loads again and reports that it is available after the refresh period.
        public void HideBanner()
        {
            Record("HideBanner()");
            if (AdsReady) bannerHiddenAt = Time.realtimeSinceStartup;
        }

        public void IsInterstitialAvailable(string id)
        {
            Record("IsInterstitialAvailable(" + id + ")");
            Send(CMS, "InterstitialStatus", (AdsReady ? "Ready#" : "NotReady#") + id);
        }

        public void ShowInterstitial(string id) { Record("ShowInterstitial(" + id + ")" + (AdsReady ? "" : " not shown")); }

        public void ShowStartInterstitial(string id)
        {
            Record("ShowStartInterstitial(" + id + ")");
            if (!AdsReady) return;
            Send(CMS, "OnStartInterstitialShown", id);
            Send(CMS, "OnStartInterstitialClosed", id);
        }

        public void IsVideoRewardAvailable(string id)
        {
            Record("IsVideoRewardAvailable(" + id + ")");
            Send(CMS, "VideoRewardStatus", (AdsReady ? "Ready#" : "NotReady#") + id);
        }

        public void ShowVideoReward(string id)
        {
            Record("ShowVideoReward(" + id + ")");
            if (!AdsReady)
            {
                Send(CMS, "VideoRewardStatus", "NotReady#" + id);
                return;
            }
            Send(CMS, "VideoRewardStatus", "Started#" + id);
            Send(CMS, "VideoRewardStatus", "Ended#" + id);
            Send(CMS, "VideoRewardStatus", "Reward#" + id);
        }

        public void ShowStickeeAds(string id) { Record("ShowStickeeAds(" + id + ")"); }

        public void HideStickeeAds(string id) { Record("HideStickeeAds(" + id + ")"); }

        public void IsStickeeAdsAvailable(string id)
        {
            Record("IsStickeeAdsAvailable(" + id + ")");
            Send(CMS, "StickeeStatus", (AdsReady ? "Ready#" : "NotReady#") + id);
        }

        public void IsADreadyForActionForID(string id)
        {
            Record("IsADreadyForActionForID(" + id + ")");
            Send(CMS, "ADstatus", (AdsReady ? "Ready#" : "NotReady#") + id);
        }

        public void RemoveAds()
        {
            Record("RemoveAds()");
            adsRemoved = true;
        }

        public void BuyInApp(string id)
        {
            Record("BuyInApp(" + id + ")");
            Send(InApps, "InAppBought", id + "#1");
        }

        public bool IsNotificationClicked(string unused)
        {
            bool clicked = UnityPlayer.notificationClicked && !notificationAsked;
            notificationAsked = true;
            Record("IsNotificationClicked() = " + clicked);
            return clicked;
        }

        public void SendNotification(string seconds, string text, int id)
        {
            notifications[id] = seconds + "#" + text;
            Record("SendNotification(" + seconds + ", \"" + text + "\", " + id + ")");
        }

        public void CancelNotification(int id)
        {
            notifications.Remove(id);
            Record("CancelNotification(" + id + ")");
        }

        public void CheckPermission(string permission)
        {
            Record("CheckPermission(" + permission + ")");
            Send(CMS, "OnPermissionStatus", UnityPlayer.permissionAnswer + "#" + permission);
        }

        public void CheckAndRequestPermission(string permission)
        {
            Record("CheckAndRequestPermission(" + permission + ")");
            Send(CMS, "OnPermissionStatus", UnityPlayer.permissionAnswer + "#" + permission);
        }

        public void LogFlurryEvent(string actionName, string parameterName, string parameterValue)
        {
            Record("LogFlurryEvent(" + actionName + ", " + parameterName + ", " + parameterValue + ")");
        }

        public void GetCurrentTimeFromServer()
        {
            Record("GetCurrentTimeFromServer()");
            Send(CMS, "CurrentTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        public void getValueFromServer(string optionID, string fieldID)
        {
            Record("getValueFromServer(" + optionID + ", " + fieldID + ")");
            Send(CMS, "ReturnedValueFromServer", UnityPlayer.serverValue + "#" + optionID + "#" + fieldID);
        }

        /// <summary>
        /// Android's Activity.runOnUiThread posts the runnable to the UI thread when called from
        /// another thread, such as Unity's. This stub runs it at once on the calling thread.
        /// </summary>
        public void runOnUiThread(AndroidJavaRunnable runnable) { runnable(); }
    }
}
