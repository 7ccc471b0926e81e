/*
 * Stand-in for the native-ad SDK's NativeAd (AudienceNetwork). There is no ad network here: LoadAd
 * fills on a later frame with a title, a call to action and blank images, or fails when the setting
 * GAME_ADS_FILL is 0 (the activity stand-in's adsFill).
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace AudienceNetwork
{
    public sealed class NativeAd : ScriptableObject, System.IDisposable
    {
        readonly string placementId;

        public FBNativeAdBridgeCallback NativeAdDidLoad;
        public FBNativeAdBridgeCallback NativeAdWillLogImpression;
        public FBNativeAdBridgeErrorCallback NativeAdDidFailWithError;
        public FBNativeAdBridgeCallback NativeAdDidClick;

        public string Title { get; private set; }
        public string CallToAction { get; private set; }
        public string IconImageURL { get; private set; }
        public string CoverImageURL { get; private set; }
        public Sprite IconImage { get; set; }
        public Sprite CoverImage { get; set; }

        public NativeAd(string placementId)
        {
            this.placementId = placementId;
            name = "NativeAd " + placementId;
        }

        /// <summary>
        /// Only hooks the click callback onto each non-null button; unlike the SDK, nothing is set
        /// up to track impressions of the object.
        /// </summary>
        public void RegisterGameObjectForImpression(GameObject gameObject, Button[] clickableButtons)
        {
            foreach (Button button in clickableButtons)
                if (button != null) button.onClick.AddListener(() => { if (NativeAdDidClick != null) NativeAdDidClick(); });
        }

        public void LoadAd()
        {
            Host.Schedule(0f, () =>
            {
                if (!this) return;
                if (!com.unity3d.player.UnityPlayer.adsFill)
                {
                    if (NativeAdDidFailWithError != null) NativeAdDidFailWithError("No fill");
                    return;
                }
                // Fixed values built from the placement id, where the SDK takes them from the ad
                // it received.
                Title = "Sponsored app " + placementId;
                CallToAction = "Install";
                IconImageURL = "ads/" + placementId + "/icon";
                CoverImageURL = "ads/" + placementId + "/cover";
                if (NativeAdDidLoad != null) NativeAdDidLoad();
                if (NativeAdWillLogImpression != null) NativeAdWillLogImpression();
            });
        }

        public IEnumerator LoadIconImage(string url)
        {
            yield return null;
            IconImage = Resources.Load<Sprite>(url);
        }

        public IEnumerator LoadCoverImage(string url)
        {
            yield return null;
            CoverImage = Resources.Load<Sprite>(url);
        }

        public void Dispose() { Destroy(this); }
    }
}
