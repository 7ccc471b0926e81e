/*
 * Drives the native-ad slots (FacebookNativeAd) of an item list: loads them once the list is placed,
 * stops their loading when the list is put away, and removes them for good when ads are bought off.
 */
using UnityEngine;

public class NativeAdsScrollHandler : MonoBehaviour {

	public FacebookNativeAd[] nativeAds;

	public void OnSizeSet ()
	{
		foreach (FacebookNativeAd nativeAd in nativeAds)
		{
			if (nativeAd != null && nativeAd.gameObject.activeSelf)
				nativeAd.LoadAd ();
		}
	}

	public void StopAds ()
	{
		foreach (FacebookNativeAd nativeAd in nativeAds)
		{
			if (nativeAd != null)
				nativeAd.CancelLoading ();
		}
	}

	// The slots' room is taken out of the list, which is then placed as a list without ads.
	public void OnRemoveAdsOwned ()
	{
		RectTransform list = GetComponent<RectTransform> ();
		foreach (FacebookNativeAd nativeAd in nativeAds)
		{
			if (nativeAd == null || !nativeAd.gameObject.activeSelf)
				continue;
			list.sizeDelta -= new Vector2 (nativeAd.GetComponent<RectTransform> ().sizeDelta.x, 0);
			nativeAd.RemoveAdCompletly ();
		}
		list.anchoredPosition = new Vector2 (list.sizeDelta.x / 2, list.anchoredPosition.y);
	}
}
