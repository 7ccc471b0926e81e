/*
 * Shows a native ad from the Audience Network library inside this UI object and keeps reloading it
 * while ads are not removed. LoadAd replaces the current ad, wires its callbacks and schedules
 * itself again after 8 seconds. A successful load fills the title, call-to-action and images and
 * activates child 0. A failure hides child 0 and, when dualAd is set, shows a fallback in child 1.
 * Visibility and enable events start or cancel the reload loop, and once removeAdsOwned is set,
 * enabling deactivates the whole object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(CanvasRenderer))]

public class FacebookNativeAd : MonoBehaviour
{
    private AudienceNetwork.NativeAd nativeAd;
    public string placementID;

    [Header("Text:")]
    public Text title;

    [Header("Images:")]
    public bool hasCoverImage;
    public Image coverImage;
    public Image iconImage;

    [Header("Buttons:")]
    public Text callToAction;
    public Button callToActionButton;

    public Sprite dualAdDefaultSprite;
    public string dualAdDefaultTitle;

    public bool dualAd;
    public bool isVisible;
    public bool loadOnAwake;

    void Awake()
    {
        Debug.Log("Native ad ready to load.");
        if(loadOnAwake)
        {
            LoadAd();
        }
    }

	/// <summary>
	/// Polls on every GUI event because the icon and cover sprites arrive later from the coroutines
	/// started in NativeAdDidLoad; each sprite is copied once it is non-null.
	/// </summary>
	void OnGUI () {
        if (hasCoverImage && nativeAd != null && nativeAd.CoverImage != null)
            coverImage.sprite = nativeAd.CoverImage;

        if (nativeAd != null && nativeAd.IconImage != null)
            iconImage.sprite = nativeAd.IconImage;
    }

    void OnDestroy()
    {
        if (nativeAd)
        {
            nativeAd.Dispose();
        }
        Debug.Log("NativeAdTest was destroyed!");
    }

    public void LoadAd()
    {
        Debug.Log ("Usao u Load Add");
        if(ZenvirixAndroidInApps.removeAdsOwned)
        {
            return;
        }

        // Each reload creates a fresh ad, so the previous one is disposed first.
        if (this.nativeAd)
        {
            this.nativeAd.Dispose();
        }

        var nativeAd = new AudienceNetwork.NativeAd(placementID);
        this.nativeAd = nativeAd;
        // Registers this object for impressions, with the call-to-action button as the clickable
        // element.
        nativeAd.RegisterGameObjectForImpression(this.gameObject, new Button[] { callToActionButton });

        // The callbacks capture the local nativeAd, so each acts on the ad it was attached to.
        // Unity refuses StartCoroutine on an inactive object, hence the activeInHierarchy check;
        // when the object is inactive nothing is filled or shown.
        nativeAd.NativeAdDidLoad = () =>
        {
            if (this.gameObject.activeInHierarchy)
            {
                StartCoroutine(nativeAd.LoadIconImage(nativeAd.IconImageURL));

                StartCoroutine(nativeAd.LoadCoverImage(nativeAd.CoverImageURL));

                title.text = nativeAd.Title;
                callToAction.text = nativeAd.CallToAction;

                ShowNativeAd();
            }
            

        };
        nativeAd.NativeAdDidFailWithError = (string error) =>
        {
            Debug.Log("Native ad failed to load with error: " + error);
            HideNativeAd();
        };
        nativeAd.NativeAdWillLogImpression = () =>
        {
            Debug.Log("Native ad logged impression.");
        };
        nativeAd.NativeAdDidClick = () =>
        {
            Debug.Log("Native ad clicked.");
        };

        // CancelLoading drops any pending call, so only one LoadAd stays queued, and the Invoke
        // repeats the full load every 8 seconds until it is cancelled.
        if(!ZenvirixAndroidInApps.removeAdsOwned)
        {
        nativeAd.LoadAd();
        CancelLoading();
        this.Invoke("LoadAd", 8);
        }
    }

    public void CancelLoading()
    {
        this.CancelInvoke("LoadAd");
    }

    public void ShowNativeAd()
    {
        if(!ZenvirixAndroidInApps.removeAdsOwned)
        {
        transform.GetChild(0).gameObject.SetActive(true);
        if (dualAd) {
			transform.GetChild(1).gameObject.SetActive(false);
        }
        }
    }

    public void HideNativeAd()
    {
        if(!ZenvirixAndroidInApps.removeAdsOwned)
        {

        // With dualAd, child 1 is reset to the default sprite, title and an Install label;
        // clearing IconImage stops OnGUI from copying the old icon back.
        if (dualAd) {
            if (nativeAd != null && nativeAd.IconImage != null) {
                nativeAd.IconImage = null;
            }
			iconImage.sprite = dualAdDefaultSprite;
			title.text = dualAdDefaultTitle;
			callToAction.text = "Install";
			transform.GetChild(1).gameObject.SetActive(true);
        }
        
        transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    public void LoadAdWithDelay(float delay)
    {
        if(!ZenvirixAndroidInApps.removeAdsOwned)
        {
         StartCoroutine(LoadadWithDelayCoroutine(delay));
        }
    }

    /// <summary>
    /// WaitForSeconds counts scaled time before LoadAd starts the reload loop.
    /// </summary>
    IEnumerator LoadadWithDelayCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        LoadAd();
    }

    public void GoToMarket()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.High.School.Dress.Up.Game&referrer=utm_source=Native&utm_campaign=Native");
    }

    /// <summary>
    /// Becoming visible starts a fresh load loop; becoming invisible or being disabled cancels the
    /// queued reload and hides the ad.
    /// </summary>
    void OnBecameVisible()
    {
        if(!ZenvirixAndroidInApps.removeAdsOwned)
        {
        isVisible = true;
        LoadAd();
        }
    }

    void OnBecameInvisible()
    {
        if(!ZenvirixAndroidInApps.removeAdsOwned)
        {
        isVisible = false;
        CancelLoading();
        HideNativeAd();
        }
    }

    void OnDisable()
    {
        if(!ZenvirixAndroidInApps.removeAdsOwned)
        {
        isVisible = false;
        CancelLoading();
        HideNativeAd();
        }
    }

    /// <summary>
    /// With ads removed, the object deactivates itself as soon as it is enabled.
    /// </summary>
    void OnEnable()
    {
        if(ZenvirixAndroidInApps.removeAdsOwned)
        {
            RemoveAdCompletly();
        }
    }

    public void RemoveAdCompletly()
    {
        CancelLoading();
        transform.GetChild(0).gameObject.SetActive(false);
        if(dualAd)
        {
            transform.GetChild(1).gameObject.SetActive(false);
        }
        this.gameObject.SetActive(false);
    }
}
