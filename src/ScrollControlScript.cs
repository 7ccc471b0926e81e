/*
 * Drives a paged scroll view through its Scrollbar value, which runs from 0 to 1 with page i at i
 * times scrollDistance. When a drag ends, StartSnapScroll picks a target page from the drag
 * direction and sets a flag that makes Update call SnapScroll each frame until that page is
 * reached. For the girl selector it animates the page nearest the value and, once the snap ends,
 * plays her greeting. SetScrollView swaps the content, then recounts pages and repositions the new
 * view.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollControlScript : MonoBehaviour {

	// Set scrollbar to control
	public GameObject scrollbar;
	public GameObject scrollRect;
	public GameObject mainHolder;

	[Tooltip ("Speed of scrolling in seconds.")]
	public float scrollSpeed;
	public bool horizontalScroll;
	/// <summary>
	/// Set in the Inspector, then recomputed by SetNumScreens whenever the content changes.
	/// </summary>
	public float numOfScreens;
	private int currentScreen, previousScreen;
	/// <summary>
	/// 1 / (numOfScreens - 1); for 5 pages it is 0.25, so pages sit at 0, 0.25, 0.5, 0.75 and 1.
	/// </summary>
	private float scrollDistance;
	private float startScrollPos, endScrollPos, deltaScrollStep, currentScrollStep;
	private bool startSnapping;
	private Vector2 bigGirlSize, smallGirlSize;
	/// <summary>
	/// Page whose select animation last played; it starts at 0, so page 0 counts as already
	/// selected.
	/// </summary>
	private int playedAnimationForScreen;

	void Start ()
	{
		bigGirlSize = new Vector2 (327, 750);
		smallGirlSize = new Vector2(218, 500);

		SetScrollViewSize ();

		scrollDistance = 1 / (numOfScreens - 1);	// minus one because first screen and start pos is (0.0f)
		currentScrollStep = 0;
		// This is a step per Update call, not per second: fixedDeltaTime 0.02 and scrollSpeed 0.5
		// give 0.04, so a snap lasts about 25 frames.
		deltaScrollStep = Time.fixedDeltaTime / scrollSpeed;

	}

	void Update ()
	{
		if (startSnapping)
			SnapScroll ();
	}

	/// <summary>
	/// Picks the page whose window of half a page either side holds the value; with scrollDistance
	/// 0.25, a value of 0.6 lies in (0.375, 0.625) and picks page 2.
	/// </summary>
	public void SelectMiddleGirl ()
	{		
		if (mainHolder.name == "GirlSelector")
		{
			int selectedGirl = 0;
			for (int i = 0; i < (int) numOfScreens; i++)
			{
				if (scrollbar.GetComponent<Scrollbar> ().value < (i * scrollDistance + scrollDistance / 2)
					&& scrollbar.GetComponent<Scrollbar> ().value > (i * scrollDistance - scrollDistance / 2))
					selectedGirl = i;				
			}

			// Animations play only when the nearest page changes, so calling this every frame of a
			// snap does not restart them.
			if (selectedGirl != playedAnimationForScreen)
			{
				scrollRect.transform.Find ("ScrollViewHolder/GirlSelectView").GetChild (selectedGirl).GetComponent<Animator> ().Play ("GirlSelectorSelect");
				scrollRect.transform.Find ("ScrollViewHolder/GirlSelectView").GetChild (playedAnimationForScreen).GetComponent<Animator> ().Play ("GirlSelectorDeselect");
				playedAnimationForScreen = selectedGirl;
			}
		}
	}

	/// <summary>
	/// A zero velocity leaves the value where it is and starts no snap.
	/// </summary>
	public void StartSnapScroll ()
	{
		startScrollPos = scrollbar.GetComponent<Scrollbar> ().value;

		float velocity = horizontalScroll 
		                     ? scrollRect.GetComponent<ScrollRect> ().velocity.x 
		                     : scrollRect.GetComponent<ScrollRect> ().velocity.y;

		if (velocity != 0)
		{
			// Positive velocity moves back a page, negative forward. With scrollDistance 0.25 and
			// value 0.6, positive gives (0.6 - 0.1) / 0.25 = 2, target 0.5, and negative gives 0.6
			// / 0.25 + 1 = 3.4, truncated to page 3, target 0.75.
			if (velocity > 0)
				currentScreen = (int)((scrollbar.GetComponent<Scrollbar> ().value - 0.1f) / scrollDistance);
			else
				currentScreen = (int)(scrollbar.GetComponent<Scrollbar> ().value / scrollDistance + 1.0f);	
			currentScreen = Mathf.Clamp (currentScreen, 0, (int)numOfScreens - 1);
			
			endScrollPos = currentScreen * scrollDistance;
			startSnapping = true;
		}
	}

	public void SwipeSound ()
	{
		SoundManager.Instance.PlaySound (SoundManager.Instance.swipeScrollbar);
	}

	public void SnapScroll ()
	{
		// Mathf.Lerp clamps its step to 1, so once currentScrollStep reaches 1 the result equals
		// endScrollPos up to float rounding and the check below ends the snap.
		float valueLerp = Mathf.Lerp (startScrollPos, endScrollPos, currentScrollStep);

		scrollbar.GetComponent<Scrollbar> ().value = valueLerp;
		currentScrollStep += deltaScrollStep;

		// From halfway on, the nearest girl is reselected every frame, so her animation switches
		// before the motion finishes.
		if (currentScrollStep > 0.5f)
			SelectMiddleGirl ();

		if (Mathf.Approximately (valueLerp, endScrollPos))
		{
			startSnapping = false;
			currentScrollStep = 0;
			previousScreen = currentScreen;

			// only when GirlSelector is the scroll view that is snapped
			if (mainHolder.name == "GirlSelector")
				SoundManager.Instance.PlaySound (SoundManager.Instance.girlGreeting [currentScreen]);
		}		
	}

	/// <summary>
	/// Counts whole scrollbar-sized steps by which the content extends past the view, plus two: an
	/// offset of -800 and a width of 200 give 800 / 200 + 2 = 6 pages and a scrollDistance of 0.2.
	/// </summary>
	public void SetNumScreens (GameObject scrollView)
	{
		float iconWidth = horizontalScroll
			? scrollbar.GetComponent<RectTransform> ().sizeDelta.x
				: scrollbar.GetComponent<RectTransform> ().sizeDelta.y;

		float offset = horizontalScroll 
						? scrollView.GetComponent<RectTransform> ().offsetMax.x
						: scrollView.GetComponent<RectTransform> ().offsetMin.y;

		numOfScreens = Mathf.Abs ((int) offset) / (int) iconWidth + 2;
		scrollDistance = 1 / (numOfScreens - 1);	// minus one because first screen and start pos is (0.0f)
	}	
		
	/// <summary>
	/// Any action other than "changeScreens" or "actionType" picks a colour model using all three
	/// indexes.
	/// </summary>
	public void SetScrollView (string action, int categoryIndex, int typeIndex, int modelIndex)
	{
		// Category 4 only clears the holder and stops ads; it returns before attaching a new view.
		if (action == "changeScreens" && categoryIndex == 4)
		{			
			if (scrollRect.transform.Find ("ScrollViewHolder").childCount > 0)
			{
				for (int i = scrollRect.transform.Find ("ScrollViewHolder").childCount - 1; i >= 0; i--)
				{
					// Shared views are parked in the ad or no-ad holder by whether they carry an
					// ad handler, so they survive for reuse.
					if (scrollRect.transform.Find ("ScrollViewHolder").GetChild (i).gameObject.GetComponent<NativeAdsScrollHandler> () != null)
					{
						scrollRect.transform.Find ("ScrollViewHolder").GetChild (i).gameObject.transform.SetParent (GameObject.Find ("Canvas/NativeAdsHoldersHolder").transform, false);
					}
					else
						scrollRect.transform.Find ("ScrollViewHolder").GetChild (i).gameObject.transform.SetParent (GameObject.Find ("Canvas/NoAdsSrollHolder").transform, false);
				}
			}

			GameScript.Instance.actionTypesIcons [0].GetComponent <NativeAdsScrollHandler> ().StopAds ();
			GameScript.Instance.actionTypesIcons [1].GetComponent <NativeAdsScrollHandler> ().StopAds ();
			GameScript.Instance.actionTypesIcons [2].GetComponent <NativeAdsScrollHandler> ().StopAds ();
			GameScript.Instance.actionTypesIcons [3].GetComponent <NativeAdsScrollHandler> ().StopAds ();
			return;
		}

				if (scrollRect.transform.Find ("ScrollViewHolder").childCount > 0)
				{
					for (int i = scrollRect.transform.Find ("ScrollViewHolder").childCount - 1; i >= 0; i--)
					{
						// On a screen change old views are parked; for any other action the old
						// view is an instantiated copy and is destroyed.
						if (action == "changeScreens")
						{
							if (scrollRect.transform.Find ("ScrollViewHolder").GetChild (i).gameObject.GetComponent<NativeAdsScrollHandler> () != null)
							{
								scrollRect.transform.Find ("ScrollViewHolder").GetChild (i).gameObject.transform.SetParent (GameObject.Find ("Canvas/NativeAdsHoldersHolder").transform, false);
								continue;
							}
							else
								scrollRect.transform.Find ("ScrollViewHolder").GetChild (i).gameObject.transform.SetParent (GameObject.Find ("Canvas/NoAdsSrollHolder").transform, false);
							continue;
						}


						Destroy (scrollRect.transform.Find ("ScrollViewHolder").GetChild (i).gameObject);
					}
				}

		// Add new scroll view to Scroll Rect content
		GameObject newScrollView;

		if (action == "changeScreens")
		{
			// The purchase flag picks the no-ad view for the same category; these views are moved,
			// not copied.
			if (!ZenvirixAndroidInApps.removeAdsOwned)
				newScrollView = GameScript.Instance.actionTypesIcons [categoryIndex];
			else
				newScrollView = GameScript.Instance.actionTypeIconsNoAds [categoryIndex];

			GameScript.Instance.actionTypesIcons [0].GetComponent <NativeAdsScrollHandler> ().StopAds ();
			GameScript.Instance.actionTypesIcons [1].GetComponent <NativeAdsScrollHandler> ().StopAds ();
			GameScript.Instance.actionTypesIcons [2].GetComponent <NativeAdsScrollHandler> ().StopAds ();
			GameScript.Instance.actionTypesIcons [3].GetComponent <NativeAdsScrollHandler> ().StopAds ();

			newScrollView.transform.SetParent (scrollRect.transform.Find ("ScrollViewHolder"), false);

			// SetNumScreens must run on the same view that ScrollRect now drags, so the page count
			// matches the content.
			scrollRect.GetComponent<ScrollRect> ().content = newScrollView.GetComponent<RectTransform> ();
		
			SetNumScreens (newScrollView);

			SetScrollViewSize ();

			mainHolder.SetActive (true);
		}
		else
		{
			if (action == "actionType")
				newScrollView = GameScript.Instance.actionModelsIcons [categoryIndex].types [typeIndex];
			else
				newScrollView = GameScript.Instance.actionColorsIcons [categoryIndex].types [typeIndex].models [modelIndex];

			// Model and colour views are prefab templates, so a copy is attached and later
			// destroyed.
			GameObject go = Instantiate (newScrollView);
			go.transform.SetParent (scrollRect.transform.Find ("ScrollViewHolder"), false);

			scrollRect.GetComponent<ScrollRect> ().content = go.GetComponent<RectTransform> ();

			SetNumScreens (go);

			SetScrollViewSize ();

			mainHolder.SetActive (true);
		}
	}

	/// <summary>
	/// Places the holder's first child so the scroll starts on its first page; it does nothing when
	/// the holder is missing or empty.
	/// </summary>
	public void SetScrollViewSize ()
	{
		if (scrollRect.transform.Find ("ScrollViewHolder") == null)
			return;

		if (scrollRect.transform.Find ("ScrollViewHolder").childCount <= 0)
			return;

		float x = scrollRect.transform.Find ("ScrollViewHolder").childCount > 1? 1.0f : 0.0f;

		GameObject go = scrollRect.transform.Find ("ScrollViewHolder").GetChild (0).gameObject;
		int scrollViewChildCount = go.transform.childCount;

		if (!horizontalScroll)
		{
			Debug.Log ("ASPECT " + Camera.main.aspect);
			Debug.Log ("Scroll view Name is " + go.name);

			Vector2 offsetMin = new Vector2 (go.GetComponent <RectTransform> ().offsetMin.x, go.GetComponent <RectTransform> ().offsetMin.y + 1);
			if (gameObject.name == "ActionTypeScrollbarScript")
				go.GetComponent <RectTransform> ().offsetMin = offsetMin;

			// Vertical content is pinned by its height: a height of 1500 gives a y of -1500 / 2 +
			// 250 = -500.
			go.gameObject.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (go.gameObject.GetComponent<RectTransform> ().anchoredPosition.x, -go.GetComponent <RectTransform> ().sizeDelta.y / 2 + 250);
		}
		else
		{
			// Horizontal content is shifted by half its width, for example 1000 for a width of
			// 2000. It is shifted 397 less when it carries an ad handler, which is then told its
			// size is set.
			if (go.GetComponent <NativeAdsScrollHandler> () != null)
			{				
				go.GetComponent <RectTransform> ().anchoredPosition = new Vector2 (go.GetComponent <RectTransform> ().sizeDelta.x / 2 - 397, 0);
				go.GetComponent <NativeAdsScrollHandler> ().OnSizeSet ();
			}
			else
				go.GetComponent <RectTransform> ().anchoredPosition = new Vector2 (go.GetComponent <RectTransform> ().sizeDelta.x / 2, 0);
		}
	}
}
