/*
 * Shows and closes the Canvas's pop-up panels. A panel opens through its Menu's IsOpen and is ended
 * with Menu.ResetObject once it is closed. The Canvas's offer wall is filled once CrossPromotion has
 * its data, and the main menu's first showing in a run opens the start promo unless ads are removed.
 */
using UnityEngine;
using System.Collections;

public class MenuManager : MonoBehaviour {

	public GameObject[] disabledObjects;

	private static bool startInterstitialShown;

	void Start ()
	{
		StartCoroutine (InitializeCrossPromotion ());
	}

	IEnumerator InitializeCrossPromotion ()
	{
		while (!CrossPromotion.offerwallInitialized || !CrossPromotion.interstitialInitialized)
			yield return null;

		CrossPromotion.Instance.InitializeOfferWall (transform);

		if (Application.loadedLevelName == "MainScene" && !startInterstitialShown)
		{
			startInterstitialShown = true;
			if (!ZenvirixAndroidInApps.removeAdsOwned)
			{
				CrossPromotion.Instance.InitializeStartInterstitial ();
				ShowPopUpMenu (transform.Find ("PopUps/PopUpInterstitial").gameObject);
			}
		}
	}

	public void ShowPopUpMenu (GameObject panel)
	{
		panel.SetActive (true);
		panel.GetComponent<Menu> ().IsOpen = true;
	}

	public void ClosePopUpMenu (GameObject panel)
	{
		panel.GetComponent<Menu> ().IsOpen = false;
		StartCoroutine (EndPopUpMenu (panel.GetComponent<Menu> ()));
	}

	// The close animation would end the panel with an event; here it ends once the frame is done.
	IEnumerator EndPopUpMenu (Menu menu)
	{
		yield return new WaitForEndOfFrame ();
		if (!menu.IsOpen)
			menu.ResetObject ();
	}

	public void ShowExitInterstitial ()
	{
		CrossPromotion.Instance.InitializeExitInterstitial ();
		ShowPopUpMenu (transform.Find ("PopUps/PopUpInterstitial").gameObject);
	}
}
