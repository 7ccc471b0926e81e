/*
 * Rotates a built-in promo banner through parallel arrays of icons, names and links, and hands
 * over to another banner once one is available. Start hides it when the shared bannerVisible flag
 * is set, and otherwise starts RefreshBanner. That loop shows one entry and waits. Then, if ads
 * are allowed and the other banner is not visible, it asks whether that banner is available and
 * either shows it or repeats. Show and Hide start and stop the loop by name.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ZenvirixBanner : MonoBehaviour {

	RawImage iconHolder;
	Text appNameText;

	public Texture[] listOfIcons;
	public string[] listOfAppNames;
	public string[] listOfAppLinks;
	public float timePeriodOfChange = 15f;
	public bool bannerVisible = true;

	int currentAppNumber;

	string appLink;


	void Awake () {
		transform.name = "ZenvirixBanner";
		iconHolder = GameObject.Find ("ZenvirixBanner/AnimationHolder/Icon").GetComponent<RawImage> ();
		appNameText = GameObject.Find ("ZenvirixBanner/AnimationHolder/Text").GetComponent<Text> ();
		
	}
	void Start () {
		if (ZenvirixCMS.bannerVisible) {
			HideZenvirixBanner ();
		} else {
			StartCoroutine ("RefreshBanner");
		}
	}

	/// <summary>
	/// Wraparound uses listOfIcons.Length, so the name and link arrays need at least as many
	/// entries.
	/// </summary>
	IEnumerator RefreshBanner () {
		iconHolder.texture = listOfIcons [currentAppNumber];
		appNameText.text = listOfAppNames [currentAppNumber];
		appLink = listOfAppLinks [currentAppNumber];

		if (currentAppNumber < listOfIcons.Length - 1) {
			currentAppNumber = currentAppNumber + 1;
						Debug.Log ("Changed " + currentAppNumber);
		} else {
			currentAppNumber = 0;
		}
		yield return new WaitForSeconds (timePeriodOfChange);
		
		// Ads count as removed only when the RemoveAdsBought pref exists and equals 5641;
		// shouldShowAds overrides that.
		bool removeAds = (PlayerPrefs.HasKey("RemoveAdsBought") ? PlayerPrefs.GetInt("RemoveAdsBought") == 5641 : false);
		
		if (!removeAds || GameScript.Instance.shouldShowAds) {
			if (!ZenvirixCMS.bannerVisible) {
				ZenvirixCMS.bannerReady = false;
				// bannerReady is cleared first and read one frame later; if it is still false the
				// rotation continues. Once ShowBanner runs, the loop ends without hiding this
				// banner.
				ZenvirixCMS.Instance.IsBannerAvailable (1);
				yield return new WaitForEndOfFrame ();
				if (ZenvirixCMS.bannerReady) {
					ZenvirixCMS.Instance.ShowBanner (1);
				} else {
					StartCoroutine ("RefreshBanner");
				}
			} else {
				HideZenvirixBanner ();
			}
		} else {
			HideZenvirixBanner();
		}
	}

	public void BannerClicked () {
		
		string marketPlace = string.Empty;
		
		string[] linkParts = appLink.Split ('?');
		if (linkParts.Length > 1) {
			marketPlace = "market://details?" + linkParts [1];
		}
		Debug.Log (marketPlace);
		if (!string.IsNullOrEmpty (marketPlace)) {
			Application.OpenURL (marketPlace);
		} else {
			Application.OpenURL (appLink);
		}
		
		
		
	}
	
	/// <summary>
	/// The active check keeps repeated calls from starting a second rotation.
	/// </summary>
	public void ShowZenvirixBanner () {
		if (!transform.GetChild (0).gameObject.activeInHierarchy) {
			transform.GetChild (0).gameObject.SetActive (true);
			StartCoroutine ("RefreshBanner");
		}
	}

	public void HideZenvirixBanner () {
		Debug.Log("Hiding banner.");
		StopCoroutine ("RefreshBanner");
		transform.GetChild(0).gameObject.SetActive (false);
	}


}
