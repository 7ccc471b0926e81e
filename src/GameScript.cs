/*
 * Runs the game scene: the girl selector, the four salons (0 beauty, 1 hair and makeup, 2 wardrobe,
 * 3 accessories) and the final screen (4). It keeps the lock state of every item in itemLockStatus
 * (saved to PlayerPrefs), the XP and level, dresses the girl with the Resources art of the chosen
 * items, readies the painting canvas (girlDraw) for the beauty tools and the hair dye, and runs the
 * contest, the screenshots, the tutorials and the daily reminder's item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ixbeZa;

public class GameScript : MonoBehaviour {

	/// <summary>
	/// Each entry is one category's model lists: each GameObject in types holds one type's item
	/// buttons as its children, in model order. Awake and AllItems read only entries 1 to 3.
	/// </summary>
	[Serializable]
	public class ActionModels
	{
		public GameObject[] types;
	}

	[Serializable]
	public class ActionColorModels
	{
		public GameObject[] models;
	}

	[Serializable]
	public class ActionColors
	{
		public ActionColorModels[] types;
	}

	/// <summary>
	/// One entry per salon, 0 to 3. Awake records each part's starting sprite and enabled flag, and
	/// SetDefaultGirlValues restores them.
	/// </summary>
	[Serializable]
	public class SalonParts
	{
		public GameObject[] parts;
	}

	private static GameScript instance;

	/// <summary>
	/// Awake sets the field, so after that no scene search runs. Before Awake, the first GameScript
	/// that FindObjectOfType finds is cached.
	/// </summary>
	public static GameScript Instance
	{
		get
		{
			if (instance == null)
				instance = FindObjectOfType (typeof(GameScript)) as GameScript;
			return instance;
		}
	}

	[Header ("Item lists")]
	public GameObject[] actionTypesIcons;
	public GameObject[] actionTypeIconsNoAds;
	/// <summary>
	/// Must have at least four entries: Awake sizes itemLockStatus[0..2] from entries 1..3. Entry 0
	/// is never read for locks.
	/// </summary>
	public ActionModels[] actionModelsIcons;
	public ActionColors[] actionColorsIcons;

	[Header ("Girl")]
	public GameObject girlHolder;
	public GameObject girlHolderOuter;
	public GameObject girlDraw;
	public GameObject cucumberLeft;
	public GameObject cucumberRight;
	[Tooltip ("The girl's parts that each salon dresses, set back by SetDefaultGirlValues.")]
	public SalonParts[] salonParts;

	[Header ("Screens")]
	public GameObject menuHolder;
	public GameObject screenHolder;
	public GameObject levelHolder;
	public GameObject contestAdHolder;
	public GameObject choseGirlAdHolder;
	public GameObject finalScreenHolder;
	public GameObject background;
	public GameObject fadeHolder;
	public TakeScreenShotAndSave screenShot;
	/// <summary>
	/// ChangeBackground cycles through 0 to numberOfBackgrounds - 1, so with 3 the order is 0, 1,
	/// 2, 0. A value of 0 makes the modulo throw DivideByZeroException.
	/// </summary>
	public int numberOfBackgrounds = 3;
	/// <summary>
	/// The y position given to menuHolder, screenHolder and levelHolder in Awake. Awake switches it
	/// to -100 first when ads are removed.
	/// </summary>
	public float menuTopPosition = -190f;

	[Header ("Tutorials")]
	public GameObject tutorialClick;
	public GameObject[] tutorialClickPart;
	public GameObject tutorialDrag;
	public GameObject tutorialNextScreen;

	[Header ("Progress")]
	public int xpPerLevel = 5;
	/// <summary>
	/// StartContest counts only scores strictly above the girl's. With these values a score of 8
	/// ties the second one and still takes place 2.
	/// </summary>
	public int[] contestantScores = { 12, 8, 4 };

	/// <summary>
	/// Indexed [category - 1][type][model], where true means unlocked. Index 3 holds the girls
	/// under type 0. The PlayerPrefs key uses the 1-based category, so [0][1][3] is stored as
	/// "ItemLock1-1-3".
	/// </summary>
	[HideInInspector] public bool[][][] itemLockStatus;
	[HideInInspector] public int currentActionCategory, previousActionCategory, currentActionType, currentActionModel, currentActionColor;
	[HideInInspector] public int currentSelectedGirl, currentBackground, wardrobeSoundCounter, expModifier = 1;
	/// <summary>
	/// One counter per screen. StartContest sums indices 0 to 3 as the girl's score, and
	/// InitializeMakeover with default looks zeroes them.
	/// </summary>
	[HideInInspector] public int[] currentScreenClicks = new int[5];
	[HideInInspector] public string currentWatchVideoItem;
	/// <summary>
	/// SetGirlTexture does nothing while canLoadTextures is false. ChangeScreenFade holds
	/// canOpenContest false for the whole fade.
	/// </summary>
	[HideInInspector] public bool shouldShowAds = true, canLoadTextures = true, canOpenContest = true, isContestOpen;
	[HideInInspector] public int currentLevel = 1, currentXP, contestPlace;
	[HideInInspector] public GameObject currentDrawingGirlPart;

	/// <summary>
	/// Filled only in Awake. SetDefaultGirlValues indexes both dictionaries, so a part not listed
	/// in salonParts at that time throws KeyNotFoundException.
	/// </summary>
	private Dictionary<GameObject, Sprite> defaultSprites = new Dictionary<GameObject, Sprite> ();
	private Dictionary<GameObject, bool> defaultShown = new Dictionary<GameObject, bool> ();
	/// <summary>
	/// The holders that ShowHideUI(false) switched off, kept so that ShowHideUI(true) turns on only
	/// those.
	/// </summary>
	private List<GameObject> hiddenUI = new List<GameObject> ();
	/// <summary>
	/// Generation counter. TutorialClick remembers its value and gives up if StopClickTutorial has
	/// raised it during the delay.
	/// </summary>
	private int clickTutorialRun;

	void Awake ()
	{
		instance = this;

		// Categories 1-3 are sized from their model lists; index 3 holds the girls (type 0, model = girl).
		int girls = GirlSelectView ().childCount;
		itemLockStatus = new bool[4][][];
		for (int i = 0; i < 4; i++)
		{
			// Categories 0 to 2 take their type count from actionModelsIcons[1..3]. The girls have
			// a single type.
			int types = i < 3 ? actionModelsIcons [i + 1].types.Length : 1;
			itemLockStatus [i] = new bool[types][];
			for (int t = 0; t < types; t++)
			{
				// Each type's model count is its list's child count, or the girl count for the
				// girls.
				itemLockStatus [i] [t] = new bool[i < 3 ? actionModelsIcons [i + 1].types [t].transform.childCount : girls];
				for (int m = 0; m < itemLockStatus [i] [t].Length; m++)
					itemLockStatus [i] [t] [m] = PlayerPrefs.GetInt ("ItemLock" + (i + 1) + "-" + t + "-" + m) == 1;
			}
		}

		currentXP = PlayerPrefs.GetInt ("XP");
		currentLevel = PlayerPrefs.GetInt ("Level", 1);
		// AddXP adds expModifier per call, so a value of 2 halves the calls needed per level.
		expModifier = PlayerPrefs.GetInt ("DoubleExpBought") == 1354 ? 2 : 1;
		shouldShowAds = !ZenvirixAndroidInApps.removeAdsOwned;

		if (ZenvirixAndroidInApps.removeAdsOwned)
		{
			menuTopPosition = -100f;
			contestAdHolder.SetActive (false);
			choseGirlAdHolder.SetActive (false);
		}
		// Only the y coordinate changes; each holder keeps its x.
		foreach (GameObject holder in new GameObject[] { menuHolder, screenHolder, levelHolder })
			holder.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (holder.GetComponent<RectTransform> ().anchoredPosition.x, menuTopPosition);

		// Recorded before any salon changes a part, so these are the girl's starting looks.
		foreach (SalonParts salon in salonParts)
		{
			foreach (GameObject part in salon.parts)
			{
				defaultSprites [part] = part.GetComponent<Image> ().sprite;
				defaultShown [part] = part.GetComponent<Image> ().enabled;
			}
		}
	}

	void Start ()
	{
		ListHolder ("GirlSelectorScrollbarScript").SetActive (true);
		// Level unlocks are worked out again from the saved level, which needs itemLockStatus from
		// Awake.
		UnlockLevelItems ();
		ShowLevel ();
		SoundManager.Instance.PlaySound (SoundManager.Instance.pickScreenArrival);
		SoundManager.Instance.SetSound (menuHolder.transform.Find ("SoundButton").gameObject, false);

		StartCoroutine (ZenvirixAndroidInApps.Instance.RefreshInAppPrices ());
		NotifficationsManager.ClickedNotification ();
	}

	#region ITEM LOCKS

	Transform GirlSelectView ()
	{
		return GameObject.Find ("GirlSelectorScrollbarScript").GetComponent<ScrollControlScript> ().scrollRect.transform.Find ("ScrollViewHolder/GirlSelectView");
	}

	// The list that a scroll view shows now: a destroyed copy can still stand before it until the frame ends.
	Transform ShownList (string scrollbarName)
	{
		Transform holder = GameObject.Find (scrollbarName).GetComponent<ScrollControlScript> ().scrollRect.transform.Find ("ScrollViewHolder");
		// The last child is taken because a copy that was destroyed can stay in front of it until
		// the frame ends.
		return holder.childCount == 0 ? null : holder.GetChild (holder.childCount - 1);
	}

	// Every item button of the model lists and the girl selector.
	List<ButtonsScript> AllItems ()
	{
		// Categories 1 to 3 come in list order, then the girls. SetNotificationItemUnlock picks
		// the first locked item in this order.
		List<ButtonsScript> items = new List<ButtonsScript> ();
		for (int c = 1; c < actionModelsIcons.Length; c++)
		{
			foreach (GameObject list in actionModelsIcons [c].types)
			{
				foreach (Transform item in list.transform)
				{
					if (item.GetComponent<ButtonsScript> () != null)
						items.Add (item.GetComponent<ButtonsScript> ());
				}
			}
		}
		foreach (Transform girl in GirlSelectView ())
			items.Add (girl.GetComponent<ButtonsScript> ());
		return items;
	}

	bool IsLocked (ButtonsScript item)
	{
		// Only lock types containing "video" or "level" can be locked. Free items and "special"
		// items count as unlocked here.
		return (item.itemLockType.Contains ("video") || item.itemLockType.Contains ("level")) && !itemLockStatus [item.categoryIndex - 1] [item.typeIndex] [item.modelIndex];
	}

	public void UpdateItemLockPlayerPrefs ()
	{
		for (int i = 0; i < itemLockStatus.Length; i++)
		{
			for (int t = 0; t < itemLockStatus [i].Length; t++)
			{
				for (int m = 0; m < itemLockStatus [i] [t].Length; m++)
					PlayerPrefs.SetInt ("ItemLock" + (i + 1) + "-" + t + "-" + m, itemLockStatus [i] [t] [m] ? 1 : 0);
			}
		}
		PlayerPrefs.Save ();
	}

	public void SetItemLockIcon (string scrollbarName, int model, bool unlocked)
	{
		Transform list = ShownList (scrollbarName);
		// Uses model as the child position, so a list's child order must match modelIndex. A
		// missing list, an out-of-range model or a child with no Lock object leaves everything
		// unchanged.
		if (list != null && model < list.childCount && list.GetChild (model).Find ("Lock") != null)
			list.GetChild (model).Find ("Lock").gameObject.SetActive (!unlocked);
	}

	// Buttons that are shown now take their lock state from itemLockStatus.
	void RefreshItemLocks (string scrollbarName)
	{
		Transform list = ShownList (scrollbarName);
		if (list == null)
			return;
		foreach (Transform child in list)
		{
			ButtonsScript item = child.GetComponent<ButtonsScript> ();
			if (item == null || !(item.itemLockType.Contains ("video") || item.itemLockType.Contains ("level")))
				continue;
			item.itemUnlocked = itemLockStatus [item.categoryIndex - 1] [item.typeIndex] [item.modelIndex];
			SetItemLockIcon (scrollbarName, item.modelIndex, item.itemUnlocked);
		}
	}

	public void UnlockItems (string item)
	{
		// The string is "category-type-model" with a 1-based category, so "2-0-5" sets
		// itemLockStatus[1][0][5]. Text that does not parse as numbers makes int.Parse throw.
		string[] index = item.Split ('-');
		int category = int.Parse (index [0]);
		itemLockStatus [category - 1] [int.Parse (index [1])] [int.Parse (index [2])] = true;
		UpdateItemLockPlayerPrefs ();
		RefreshItemLocks (category == 4 ? "GirlSelectorScrollbarScript" : "ActionModelScrollbarScript");
	}

	// 0 hair and makeup, 1 wardrobe, 2 accessories, 3 all of them, 4 the special items.
	public void UnlockAllItemsInCategory (int index)
	{
		// Special items are not part of itemLockStatus or PlayerPrefs. Only the buttons'
		// itemUnlocked flag and their SpecialLocked text change, on the stored lists and on the
		// list shown now. A button that appears twice is simply set twice.
		if (index == 4)
		{
			List<ButtonsScript> items = AllItems ();
			Transform shown = ShownList ("ActionModelScrollbarScript");
			if (shown != null)
			{
				foreach (Transform child in shown)
					items.Add (child.GetComponent<ButtonsScript> ());
			}
			foreach (ButtonsScript item in items)
			{
				if (item == null || !item.itemLockType.Contains ("special"))
					continue;
				item.itemUnlocked = true;
				item.transform.Find ("SpecialLocked").GetComponent<Text> ().enabled = false;
			}
			return;
		}

		// Index 3 unlocks categories 0 to 2, and any other index unlocks only its own category.
		// For example, 1 unlocks just the wardrobe. The girls, at index 3, are never touched here.
		for (int i = 0; i < 3; i++)
		{
			if (i != index && index != 3)
				continue;
			foreach (bool[] type in itemLockStatus [i])
			{
				for (int m = 0; m < type.Length; m++)
					type [m] = true;
			}
		}
		UpdateItemLockPlayerPrefs ();
		RefreshItemLocks ("ActionModelScrollbarScript");
	}

	void UnlockLevelItems ()
	{
		foreach (ButtonsScript item in AllItems ())
		{
			// A lock type of "level-3" unlocks once currentLevel reaches 3. Items already unlocked
			// stay unlocked.
			if (item.itemLockType.StartsWith ("level") && int.Parse (item.itemLockType.Split ('-') [1]) <= currentLevel)
				itemLockStatus [item.categoryIndex - 1] [item.typeIndex] [item.modelIndex] = true;
		}
		UpdateItemLockPlayerPrefs ();
		RefreshItemLocks ("ActionModelScrollbarScript");
	}

	public void AddXP ()
	{
		// Example with xpPerLevel 5: at level 2 with 9 XP, one call gives 10 XP, which reaches the
		// 10 needed, so the result is 0 XP at level 3. At most one level is gained per call.
		currentXP += expModifier;
		if (currentXP >= currentLevel * xpPerLevel)
		{
			currentXP -= currentLevel * xpPerLevel;
			currentLevel++;
			SoundManager.Instance.PlaySound (SoundManager.Instance.levelUp);
			UnlockLevelItems ();
		}
		ShowLevel ();
		PlayerPrefs.SetInt ("XP", currentXP);
		PlayerPrefs.SetInt ("Level", currentLevel);
		PlayerPrefs.Save ();
	}

	void ShowLevel ()
	{
		levelHolder.transform.Find ("LevelText").GetComponent<Text> ().text = currentLevel.ToString ();
		levelHolder.transform.Find ("XPText").GetComponent<Text> ().text = currentXP + "/" + currentLevel * xpPerLevel;
	}

	// The reminder's item: the pending one unlocks when the reminder was tapped, then the next locked one waits.
	public void SetNotificationItemUnlock (int seconds, bool unlockItem)
	{
		// An empty string means the pending item was never set, and "NoItems" means nothing was
		// left locked. The pending item is unlocked before the search, so it cannot be picked
		// again.
		string pending = PlayerPrefs.GetString ("PendingUnlockItem");
		if (unlockItem && pending != "" && pending != "NoItems")
			UnlockItems (pending);

		string next = "NoItems";
		foreach (ButtonsScript item in AllItems ())
		{
			if (IsLocked (item))
			{
				next = item.categoryIndex + "-" + item.typeIndex + "-" + item.modelIndex;
				break;
			}
		}
		PlayerPrefs.SetString ("PendingUnlockItem", next);
		PlayerPrefs.Save ();
	}

	// Store items: 0 hair salon, 1 wardrobe, 2 all items, 3 accessories, 4 double XP, 5 remove ads.
	public void StorePopUpInAppBought (int index)
	{
		// index is the child position in the store pop-up's scroll view, so the children must
		// follow the order listed above.
		Transform item = GameObject.Find ("Canvas").GetComponent<MenuManager> ().disabledObjects [2].transform.Find ("AnimationHolder/Body/ContentHolder/ContentBg/ScrollView/").GetChild (index);
		item.GetComponent<Button> ().interactable = false;
		item.Find ("Bought").gameObject.SetActive (true);
	}

	#endregion

	#region SCREENS

	public IEnumerator InitializeMakeover (bool defaultLooks)
	{
		// The fade covers the girl being swapped for 0.3 seconds.
		fadeHolder.SetActive (true);
		yield return new WaitForSeconds (0.3f);

		girlHolder.transform.Find ("AnimationHolder/GirlBody").GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Textures/GirlBase/1/" + currentSelectedGirl);
		if (defaultLooks)
		{
			// Resets all four salons. Painting on girlDraw is cleared by salons 0 and 1.
			for (int i = 0; i < 4; i++)
				SetDefaultGirlValues (i.ToString ());
			// Zeroes the click counters, so the next contest score starts from 0.
			currentScreenClicks = new int[5];
		}
		currentActionCategory = 0;
		girlHolderOuter.SetActive (true);
		screenHolder.SetActive (true);
		GameObject.Find ("ActionTypeScrollbarScript").GetComponent<ScrollControlScript> ().SetScrollView ("changeScreens", 0, 0, 0);

		if (!PlayerPrefs.HasKey ("TutorialDragWatched"))
			tutorialDrag.SetActive (true);
		SoundManager.Instance.PlaySound (SoundManager.Instance.gameScreenArrival);
		fadeHolder.SetActive (false);

		// Last, since this coroutine runs on a girl's button, which closes with the selector.
		ListHolder ("GirlSelectorScrollbarScript").SetActive (false);
	}

	public void ChangeScreen (int direction)
	{
		// Screens run from 0 to 4, so from screen 4 a step of +1 is ignored.
		if (currentActionCategory + direction < 0 || currentActionCategory + direction > 4)
			return;

		if (tutorialNextScreen.activeSelf)
		{
			tutorialNextScreen.SetActive (false);
			PlayerPrefs.SetInt ("TutorialNextScreenWatched", 1);
			PlayerPrefs.Save ();
		}
		// Leaving screen 1 in either direction cancels its click tutorial, including one still
		// waiting out its delay.
		if (currentActionCategory == 1)
			StopClickTutorial ();

		previousActionCategory = currentActionCategory;
		currentActionCategory += direction;

		// The model and color lists are hidden, so a new screen starts with only its type list
		// open.
		ListHolder ("ActionModelScrollbarScript").SetActive (false);
		ListHolder ("ActionColorScrollbarScript").SetActive (false);
		ScrollControlScript types = GameObject.Find ("ActionTypeScrollbarScript").GetComponent<ScrollControlScript> ();
		types.SetScrollView ("changeScreens", currentActionCategory, 0, 0);
		types.mainHolder.SetActive (currentActionCategory < 4);
		finalScreenHolder.SetActive (currentActionCategory == 4);
		tutorialDrag.SetActive (currentActionCategory == 0 && !PlayerPrefs.HasKey ("TutorialDragWatched"));

		// The click tutorial shows after 0.5 seconds unless StopClickTutorial runs first.
		if (currentActionCategory == 1 && !PlayerPrefs.HasKey ("TutorialClickWatched"))
			StartCoroutine (TutorialClick (0.5f, 0));
	}

	public IEnumerator ChangeScreenFade (int direction)
	{
		canOpenContest = false;
		fadeHolder.SetActive (true);
		yield return new WaitForSeconds (0.3f);
		ChangeScreen (direction);
		yield return new WaitForSeconds (0.3f);
		fadeHolder.SetActive (false);
		canOpenContest = true;
	}

	public void ShowHideUI (bool show)
	{
		if (!show)
		{
			// Only holders that are active now are recorded, so anything already hidden stays
			// hidden when the UI comes back.
			foreach (GameObject ui in new GameObject[] { menuHolder, screenHolder, levelHolder, ListHolder ("ActionTypeScrollbarScript"), ListHolder ("ActionModelScrollbarScript"), ListHolder ("ActionColorScrollbarScript") })
			{
				if (ui.activeSelf)
					hiddenUI.Add (ui);
			}
		}
		foreach (GameObject ui in hiddenUI)
			ui.SetActive (show);
		if (show)
			hiddenUI.Clear ();
	}

	GameObject ListHolder (string scrollbarName)
	{
		return GameObject.Find (scrollbarName).GetComponent<ScrollControlScript> ().mainHolder;
	}

	public void ChangeBackground ()
	{
		currentBackground = (currentBackground + 1) % numberOfBackgrounds;
		background.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Textures/Backgrounds/" + currentBackground);
		SoundManager.Instance.PlaySound (SoundManager.Instance.changeBackground);
	}

	public void TakeScreenshot ()
	{
		// Without the storage grant, this call only asks for permission, and no shot is taken
		// until it is called again.
		if (ZenvirixCMS.storageGranted)
			StartCoroutine (TakeScreenshotCoroutine ());
		else
			ZenvirixCMS.Instance.CheckAndRequestPermission ("STORAGE");
	}

	IEnumerator TakeScreenshotCoroutine ()
	{
		ShowHideUI (false);
		screenShot.TakeShot ("Makeover_" + DateTime.Now.ToString ("yyyy-MM-dd_HH-mm-ss") + ".png");
		// The shot is read at the end of this frame; the UI comes back on the next one.
		yield return new WaitForEndOfFrame ();
		yield return null;
		ShowHideUI (true);
		SoundManager.Instance.PlaySound (SoundManager.Instance.takeScreenshot);
	}

	#endregion

	#region GIRL

	public void SetGirlTexture (int category, int type, int model, int color, string partName)
	{
		if (!canLoadTextures)
			return;

		// partName names a child "Girl" + partName. For example, "Hair" looks for
		// "AnimationHolder/GirlHair".
		Transform part = girlHolder.transform.Find ("AnimationHolder/Girl" + partName);
		if (part == null)
		{
			Debug.Log ("The girl has no part " + partName);
			return;
		}

		if (category == 0)
		{
			// Beauty tools leave the part's sprite as it is and only prepare a paint pattern. For
			// example, type 1, model 2, color 0 loads "Textures/Beauty/1/2/0".
			ReadyDrawing (part.gameObject, "Textures/Beauty/" + type + "/" + model + "/" + color);
			return;
		}

		// Resources.Load gives null when no asset is found at the path, which leaves the Image
		// with no sprite.
		part.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Textures/" + partName + "/" + model + "/" + color);
		part.GetComponent<Image> ().enabled = true;
		// The hair, category 1 type 0, gets its dye color as a paint pattern over the new sprite.
		if (category == 1 && type == 0)
			ReadyDrawing (part.gameObject, "Textures/HairDye/" + color);
	}

	// DrawPatternCircle copies pattern pixels at canvas positions, so the pattern is scaled to the canvas.
	void ReadyDrawing (GameObject part, string patternPath)
	{
		currentDrawingGirlPart = part;
		girlDraw.SetActive (true);
		MobilePaint paint = girlDraw.GetComponent<MobilePaint> ();
		paint.enabled = true;

		Material material = girlDraw.GetComponent<Renderer> ().material;
		Texture canvas = material.GetTexture (paint.targetTexture);
		// A copy is made because TextureScale.Bilinear resizes the texture it is given in place,
		// which would otherwise change the loaded asset.
		Texture2D pattern = Instantiate (Resources.Load<Texture2D> (patternPath));
		TextureScale.Bilinear (pattern, canvas.width, canvas.height);
		paint.customPatterns = new Texture2D[] { pattern };
		paint.selectedPattern = 0;
		paint.ReadCurrentCustomPattern ();
		// Paint from an earlier part or color is wiped before the new pattern is used.
		paint.ClearImage ();

		Sprite painted = part.GetComponent<Image> ().sprite;
		// The part's current sprite texture becomes the mask. A part with no sprite leaves the
		// mask empty.
		material.SetTexture ("_MaskTex", painted == null ? null : painted.texture);
	}

	public Texture2D CombineTextures (GameObject drawObject, bool combine)
	{
		Texture2D painted = drawObject.GetComponent<MobilePaint> ().GetCanvasAsTexture ();
		Texture2D under = drawObject.GetComponent<Renderer> ().material.GetTexture ("_MaskTex") as Texture2D;
		// If combining is turned off or there is no mask, the painted canvas is returned alone.
		if (!combine || under == null)
			return painted;
		if (under.width != painted.width || under.height != painted.height)
		{
			// The mask is scaled on a copy, so the material's own mask texture keeps its size.
			under = Instantiate (under);
			TextureScale.Bilinear (under, painted.width, painted.height);
		}

		Color32[] top = painted.GetPixels32 ();
		Color32[] bottom = under.GetPixels32 ();
		for (int i = 0; i < top.Length; i++)
		{
			// Paint is laid over the mask by its alpha. For example, paint red 200 at alpha 128
			// (about 0.5) over red 100 gives about 150. Alpha becomes 128 + 255 * 0.498, which is
			// about 255. The byte casts truncate.
			float alpha = top [i].a / 255f;
			top [i] = new Color32 ((byte)(top [i].r * alpha + bottom [i].r * (1 - alpha)), (byte)(top [i].g * alpha + bottom [i].g * (1 - alpha)),
				(byte)(top [i].b * alpha + bottom [i].b * (1 - alpha)), (byte)(top [i].a + bottom [i].a * (1 - alpha)));
		}
		painted.SetPixels32 (top);
		painted.Apply ();
		return painted;
	}

	public void PantsEnableDisable (bool show)
	{
		girlHolder.transform.Find ("AnimationHolder/GirlPants").gameObject.SetActive (show);
	}

	public void SetDefaultGirlValues (string category)
	{
		// category is "0" to "3". Any other text throws in int.Parse or in the salonParts index.
		int salon = int.Parse (category);
		foreach (GameObject part in salonParts [salon].parts)
		{
			// Parts that an earlier step switched off are switched back on.
			part.SetActive (true);
			part.GetComponent<Image> ().sprite = defaultSprites [part];
			part.GetComponent<Image> ().enabled = defaultShown [part];
		}

		if (salon == 0)
		{
			cucumberLeft.SetActive (false);
			cucumberRight.SetActive (false);
		}
		// The beauty tools and the hair dye paint on girlDraw.
		if (salon < 2 && girlDraw.activeSelf)
		{
			girlDraw.GetComponent<MobilePaint> ().ClearImage ();
			girlDraw.SetActive (false);
		}
	}

	#endregion

	#region CONTEST

	Transform ContestContent ()
	{
		return GameObject.Find ("Canvas").GetComponent<MenuManager> ().disabledObjects [1].transform.Find ("AnimationHolder/Body/ContentHolder");
	}

	// The girl is placed among the contestants by the work done in the salons.
	public IEnumerator StartContest ()
	{
		MenuManager menu = GameObject.Find ("Canvas").GetComponent<MenuManager> ();
		menu.ShowPopUpMenu (menu.disabledObjects [1]);
		isContestOpen = true;
		SoundManager.Instance.PlaySound (SoundManager.Instance.contestScreenArrival);

		Transform content = ContestContent ();
		content.Find ("VideoOffer").gameObject.SetActive (false);
		content.Find ("Result").gameObject.SetActive (false);
		content.Find ("PlaceText").GetComponent<Text> ().text = "Judging...";

		// Only the four salons count toward the score; the final screen's counter is left out.
		int score = 0;
		for (int i = 0; i < 4; i++)
			score += currentScreenClicks [i];
		// The place is 1 plus the number of strictly higher scores. With 12, 8 and 4: a score of
		// 10 takes place 2, 3 takes place 4, and 12 takes place 1.
		contestPlace = 1;
		foreach (int other in contestantScores)
		{
			if (other > score)
				contestPlace++;
		}

		yield return new WaitForSeconds (1f);
		content.Find ("PlaceText").GetComponent<Text> ().text = "Place " + contestPlace;
		// Any place below the first offers a video. First place goes straight to the result.
		if (contestPlace > 1)
			content.Find ("VideoOffer").gameObject.SetActive (true);
		else
			ContestWatchVideo (false);
	}

	public void ContestWatchVideo (bool watched)
	{
		// A watched video moves the girl up one place but never above first, so place 3 becomes 2.
		if (watched && contestPlace > 1)
		{
			contestPlace--;
			SoundManager.Instance.PlaySound (SoundManager.Instance.contestSwapPlaces);
		}
		Transform content = ContestContent ();
		content.Find ("PlaceText").GetComponent<Text> ().text = "Place " + contestPlace;
		content.Find ("VideoOffer").gameObject.SetActive (false);
		content.Find ("Result").gameObject.SetActive (true);
		content.Find ("Result/ResultText").GetComponent<Text> ().text = "Your girl took place " + contestPlace + "!";
	}

	public void CloseContest ()
	{
		GameObject.Find ("Canvas").GetComponent<MenuManager> ().ClosePopUpMenu (GameObject.Find ("Canvas").GetComponent<MenuManager> ().disabledObjects [1]);
		// MenuManager ends the panel after the frame, but the flag is cleared at once.
		isContestOpen = false;
	}

	#endregion

	#region TUTORIALS

	public IEnumerator TutorialClick (float delay, int step)
	{
		int run = clickTutorialRun;
		yield return new WaitForSeconds (delay);
		if (run != clickTutorialRun)
			yield break;
		// step picks the one tutorialClickPart to show. A step outside the array hides every part
		// while tutorialClick itself stays shown.
		tutorialClick.SetActive (true);
		for (int i = 0; i < tutorialClickPart.Length; i++)
			tutorialClickPart [i].SetActive (i == step);
	}

	public void StopClickTutorial ()
	{
		// Raising the counter makes any TutorialClick still in its delay exit without showing
		// anything.
		clickTutorialRun++;
		tutorialClick.SetActive (false);
		foreach (GameObject part in tutorialClickPart)
			part.SetActive (false);
	}

	public IEnumerator TutorialNextScreen (float delay)
	{
		// Unlike TutorialClick, nothing cancels this once it has started.
		yield return new WaitForSeconds (delay);
		tutorialNextScreen.SetActive (true);
	}

	#endregion
}
