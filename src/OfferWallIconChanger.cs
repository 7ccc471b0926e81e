/*
 * Cycles the ButtonCrossPromotion icon every timePeriodOfChange seconds. It uses the downloaded
 * offer-wall icons when CrossPromotion has data, and the listOfIcons array otherwise.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class OfferWallIconChanger : MonoBehaviour {

	private RawImage iconHolder;
	public Texture[] listOfIcons;
	private int currentIconNumber=0;
	public float timePeriodOfChange = 3f;

	void Awake () {
		iconHolder = GameObject.Find ("ButtonCrossPromotion").GetComponent<RawImage> ();
	}
	
	/// <summary>
	/// Each enable restarts from index 0; Unity stops these coroutines when the GameObject is
	/// deactivated.
	/// </summary>
	void OnEnable () {
		currentIconNumber = 0;
		if (CrossPromotion.internetOn && CrossPromotion.hasData) {
			StartCoroutine ("ChangeIconOnline");
		} else {
			StartCoroutine ("ChangeIconOffline");
		}
		
	}

	/// <summary>
	/// Shows the current icon, advances with wraparound, then restarts itself by name after the
	/// wait; with three icons the order runs 0, 1, 2, 0. Expects ListGamesOfferWall to hold at
	/// least one entry.
	/// </summary>
	IEnumerator ChangeIconOnline () {
		iconHolder.texture = CrossPromotion.ListGamesOfferWall [currentIconNumber].appIcon;
		if (currentIconNumber < CrossPromotion.ListGamesOfferWall.Count-1) {
			currentIconNumber = currentIconNumber + 1;
		} else {
			currentIconNumber = 0;
		}
		
		yield return new WaitForSeconds (timePeriodOfChange);
		StartCoroutine ("ChangeIconOnline");
	}
	
	IEnumerator ChangeIconOffline () {
		Debug.Log ("Change Icon Offline!");
		iconHolder.texture = listOfIcons [currentIconNumber];
		if (currentIconNumber < listOfIcons.Length-1) {
			currentIconNumber = currentIconNumber + 1;
		} else {
			currentIconNumber = 0;
		}
		
		yield return new WaitForSeconds (timePeriodOfChange);
		StartCoroutine ("ChangeIconOffline");
	}
}
