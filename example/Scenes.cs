/*
 * The scenes that the editor would hold, built for the engine stand-in: each builder creates the
 * objects that its scene's scripts look up and wires the handlers as the editor's onClick lists,
 * event triggers and animation events would. Art is not shipped: sprites and textures are the
 * stand-in's blank placeholders named by their Resources paths.
 */
using System;
using System.Reflection;
using AudienceNetwork;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Each builder is passed to Host.RegisterScene under a scene name. Program.Boot calls Register
/// before Host.Start("PreloadScene"), so any name that is loaded later, such as MainScene from the
/// splash timer, must be registered here first.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Seconds that BuildSplash hands to Host.Schedule before MainScene is loaded. With "wait 2.5"
	/// or longer after start-up, the main menu should be built.
	/// </summary>
	public const float SplashTime = 2.5f;

	/// <summary>
	/// One entry per selectable girl, holding her lock type. Its length sets the girl selector's
	/// number of screens, the number of Girl buttons, the GirlSelectView size and the size of any
	/// girlGreeting sound array, so adding an entry grows all four together.
	/// </summary>
	static readonly string[] girlLocks = { "none", "video", "none" };

	public static void Register ()
	{
		// Scene names here must match the strings passed to Host.Start and Application.LoadLevel
		// exactly.
		Host.RegisterScene ("PreloadScene", BuildPreload);
		Host.RegisterScene ("Splash", BuildSplash);
		Host.RegisterScene ("MainScene", BuildMain);
		Host.RegisterScene ("GameScene", BuildGame);
	}

	#region HELPERS

	/// <summary>
	/// A null parent leaves the object at the scene root. Parenting happens before SetActive, so an
	/// object built inactive still sits under its parent. It can then be reached through
	/// Transform.Find or Host.Find, but Program.Target's GameObject.Find rejects it with "no active
	/// object".
	/// </summary>
	static GameObject Obj (string name, Transform parent, bool active = true)
	{
		GameObject go = new GameObject (name);
		if (parent != null)
			go.transform.SetParent (parent, false);
		go.SetActive (active);
		return go;
	}

	static Text Label (string name, Transform parent, string text)
	{
		Text label = Obj (name, parent).AddComponent<Text> ();
		label.text = text;
		return label;
	}

	static Image Picture (string name, Transform parent, string spritePath, bool active = true)
	{
		Image image = Obj (name, parent, active).AddComponent<Image> ();
		image.sprite = Resources.Load<Sprite> (spritePath);
		return image;
	}

	/// <summary>
	/// The Image is added before the Button so that the button has a graphic. Listeners are added
	/// in argument order, and onClick runs them in that order.
	/// </summary>
	static Button Btn (string name, Transform parent, params UnityAction[] onClick)
	{
		GameObject go = Obj (name, parent);
		go.AddComponent<Image> ();
		Button button = go.AddComponent<Button> ();
		foreach (UnityAction call in onClick)
			button.onClick.AddListener (call);
		return button;
	}

	/// <summary>
	/// ButtonClick is added as the first listener, so listeners that callers add later, such as a
	/// pop-up close, run after the script's action. The lock decorations go by substring: "level-2"
	/// and "level-3" both get a Lock child, "special" gets a SpecialLocked label, and "none" or ""
	/// get neither. Program.Show prints locked or unlocked only when lockType is not "".
	/// </summary>
	static ButtonsScript Action (string name, Transform parent, string action, int category = 0, int type = 0, int model = 0, int color = 0, string lockType = "")
	{
		Button button = Btn (name, parent);
		ButtonsScript script = button.gameObject.AddComponent<ButtonsScript> ();
		script.actionName = action;
		script.categoryIndex = category;
		script.typeIndex = type;
		script.modelIndex = model;
		script.colorIndex = color;
		script.itemLockType = lockType;
		button.onClick.AddListener (script.ButtonClick);
		if (lockType.Contains ("video") || lockType.Contains ("level"))
			Obj ("Lock", button.transform);
		if (lockType.Contains ("special"))
			Label ("SpecialLocked", button.transform, "");
		return script;
	}

	/// <summary>
	/// An existing EventTrigger is reused, so several entries, such as the two EndDrag entries in
	/// ScrollView, share one component and fire in the order they were added.
	/// </summary>
	static void Trigger (GameObject target, EventTriggerType id, UnityAction<BaseEventData> call)
	{
		EventTrigger trigger = target.GetComponent<EventTrigger> () ?? target.AddComponent<EventTrigger> ();
		EventTrigger.Entry entry = new EventTrigger.Entry { eventID = id };
		entry.callback.AddListener (call);
		trigger.triggers.Add (entry);
	}

	// A pop-up: Overlay, then AnimationHolder/Body with Title, Items, CloseButton and ContentHolder.
	static GameObject Panel (Transform popUps, string name, MenuManager menu, UnityAction close = null)
	{
		// Pop-ups start inactive and stay hidden until a MenuManager call shows them.
		GameObject panel = Obj (name, popUps, false);
		panel.AddComponent<Animator> ();
		panel.AddComponent<Menu> ();
		Obj ("Overlay", panel.transform);
		Transform body = Obj ("Body", Obj ("AnimationHolder", panel.transform).transform).transform;
		Label ("Title", body, name);
		Obj ("Items", body);
		ButtonsScript closeButton = Action ("CloseButton", body, "closePopUp");
		// When no close action is given, the lambda captures this panel and closes it through the
		// menu. This runs after the ButtonsScript closePopUp action added by Action.
		closeButton.GetComponent<Button> ().onClick.AddListener (close ?? (() => menu.ClosePopUpMenu (panel)));
		Obj ("ContentHolder", body);
		return panel;
	}

	static Transform Content (GameObject panel)
	{
		// This path must match the names that Panel builds; on any other object, Find returns null
		// and Header or the caller fails.
		return panel.transform.Find ("AnimationHolder/Body/ContentHolder");
	}

	static Text Header (GameObject panel, string text)
	{
		// The header row goes into ContentHolder after anything added there earlier.
		Transform textBG = Obj ("TextBG", Content (panel)).transform;
		Obj ("Icon", textBG);
		return Label ("TextHeader", textBG, text);
	}

	static GameObject Canvas ()
	{
		GameObject canvas = Obj ("Canvas", null);
		// The 720 by 1280 size is the portrait reference that BuildGirl's -640 offset is measured
		// against.
		canvas.GetComponent<RectTransform> ().sizeDelta = new Vector2 (720, 1280);
		canvas.AddComponent<MenuManager> ();
		// Builders look this child up by the name "PopUps", so it must keep that name.
		Obj ("PopUps", canvas.transform);
		Picture ("SoundOnIcon", canvas.transform, "Textures/UI/SoundOn");
		Picture ("SoundOffIcon", canvas.transform, "Textures/UI/SoundOff");
		return canvas;
	}

	/// <summary>
	/// Program.Events finds the event system by the object name "EventSystem". Without this object,
	/// clicks carry a PointerEventData with no event system and no selection is set.
	/// </summary>
	static void CameraAndEvents ()
	{
		GameObject camera = Obj ("Main Camera", null);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera> ();
		camera.transform.position = new Vector3 (0, 0, -10);
		Obj ("EventSystem", null).AddComponent<EventSystem> ();
	}

	/// <summary>
	/// There are four App entries; entry i loads texture Icon i, and its button calls its own
	/// link's GetApp.
	/// </summary>
	static GameObject OfferWall (Transform popUps, MenuManager menu)
	{
		GameObject offerWall = Panel (popUps, "PopUpCrossPromotionOfferWall", menu);
		Transform scrollView = Obj ("ScrollView", Obj ("ContentBg", Content (offerWall)).transform).transform;
		for (int i = 0; i < 4; i++)
		{
			GameObject app = Obj ("App" + i, scrollView);
			OfferWallLink link = app.AddComponent<OfferWallLink> ();
			link.appLink = "https://play.google.com/store/apps/details?id=com.example.house" + i;
			app.AddComponent<Button> ().onClick.AddListener (link.GetApp);
			Picture ("Bg", app.transform, "Textures/UI/OfferWallBg");
			Obj ("Icon", Obj ("IconHolder", app.transform).transform).AddComponent<RawImage> ().texture = Resources.Load<Texture2D> ("Textures/OfferWall/Icon" + i);
			Label ("Name", app.transform, "House game " + i);
		}
		return offerWall;
	}

	static void HouseBanner (Transform canvas)
	{
		// The icon, name and link arrays are parallel, so index i of each describes the same app,
		// and their lengths must stay equal.
		GameObject banner = Obj ("ZenvirixBanner", canvas);
		ZenvirixBanner script = banner.AddComponent<ZenvirixBanner> ();
		script.listOfIcons = new Texture[] { Resources.Load<Texture2D> ("Textures/Banner/0"), Resources.Load<Texture2D> ("Textures/Banner/1") };
		script.listOfAppNames = new string[] { "House game 0", "House game 1" };
		script.listOfAppLinks = new string[] { "https://play.google.com/store/apps/details?id=com.example.house0", "https://play.google.com/store/apps/details?id=com.example.house1" };
		GameObject holder = Obj ("AnimationHolder", banner.transform);
		holder.AddComponent<Button> ().onClick.AddListener (script.BannerClicked);
		Obj ("Icon", holder.transform).AddComponent<RawImage> ();
		Label ("Text", holder.transform, "");
	}

	static FacebookNativeAd NativeAdSlot (string name, Transform parent, string placement, bool loadOnAwake)
	{
		GameObject slot = Obj (name, parent);
		slot.GetComponent<RectTransform> ().sizeDelta = new Vector2 (397, 100);
		slot.AddComponent<CanvasRenderer> ();
		FacebookNativeAd ad = slot.AddComponent<FacebookNativeAd> ();
		ad.placementID = placement;
		ad.loadOnAwake = loadOnAwake;
		// AdContent starts inactive; the ad's title, call-to-action, icon, cover and button fields
		// all point at its children.
		Transform content = Obj ("AdContent", slot.transform, false).transform;
		ad.title = Label ("Title", content, "");
		ad.callToAction = Label ("CallToAction", content, "");
		ad.iconImage = Picture ("Icon", content, "Textures/UI/AdIcon");
		ad.coverImage = Picture ("Cover", content, "Textures/UI/AdCover");
		ad.callToActionButton = Btn ("CallToActionButton", content);
		return ad;
	}

	/// <summary>
	/// This builds the holder (inactive), then a ScrollRect with a ScrollViewHolder and a
	/// Scrollbar. Only the bar for the chosen direction is wired, and vertical scrolling is the
	/// opposite of horizontal.
	/// </summary>
	static ScrollControlScript ScrollView (Transform scripts, string scriptName, Transform parent, string holderName, bool horizontal, float screens)
	{
		// Because the holder starts inactive, "swipe" on holderName + "ScrollRect" fails until
		// game code shows it.
		GameObject mainHolder = Obj (holderName, parent, false);
		GameObject scrollRect = Obj (holderName + "ScrollRect", mainHolder.transform);
		Obj ("ScrollViewHolder", scrollRect.transform);
		scrollRect.GetComponent<RectTransform> ().sizeDelta = new Vector2 (200, 200);
		GameObject scrollbar = Obj (holderName + "Scrollbar", mainHolder.transform);
		scrollbar.GetComponent<RectTransform> ().sizeDelta = new Vector2 (200, 200);
		ScrollRect rect = scrollRect.AddComponent<ScrollRect> ();
		rect.horizontal = horizontal;
		rect.vertical = !horizontal;
		if (horizontal)
			rect.horizontalScrollbar = scrollbar.AddComponent<Scrollbar> ();
		else
			rect.verticalScrollbar = scrollbar.AddComponent<Scrollbar> ();

		// The control script lives under the scripts holder, not under mainHolder, so it stays
		// active while the view is hidden.
		ScrollControlScript script = Obj (scriptName, scripts).AddComponent<ScrollControlScript> ();
		script.scrollbar = scrollbar;
		script.scrollRect = scrollRect;
		script.mainHolder = mainHolder;
		script.scrollSpeed = 0.5f;
		script.horizontalScroll = horizontal;
		script.numOfScreens = screens;
		// Program's swipe sends IEndDragHandler to the ScrollRect object. The EventTrigger runs
		// StartSnapScroll first, then SwipeSound.
		Trigger (scrollRect, EventTriggerType.EndDrag, data => script.StartSnapScroll ());
		Trigger (scrollRect, EventTriggerType.EndDrag, data => script.SwipeSound ());
		return script;
	}

	static GameObject List (string name, Transform parent, int items)
	{
		// With no parent, the list is a prefab from Host.CreatePrefab and is not placed in the
		// scene.
		GameObject list = parent == null ? Host.CreatePrefab (name) : Obj (name, parent);
		// The size is 200 per item on both axes: three items give 600 by 600.
		list.GetComponent<RectTransform> ().sizeDelta = new Vector2 (200 * items, 200 * items);
		return list;
	}

	#endregion

	#region PRELOAD AND SPLASH

	static void BuildPreload ()
	{
		GameObject preload = Obj ("Preload", null);
		// The Preload scene holds only this object. Moving on to later scenes is left to its two
		// components.
		preload.AddComponent<PreloadScript> ();
		preload.AddComponent<IntroLoading> ();
	}

	static void BuildSplash ()
	{
		GameObject sounds = Obj ("SoundManager", null);
		SoundManager soundManager = sounds.AddComponent<SoundManager> ();
		// Every public field of SoundManager typed AudioSource or AudioSource[] is filled; fields
		// of other types are left untouched.
		foreach (FieldInfo field in typeof(SoundManager).GetFields ())
		{
			if (field.FieldType == typeof(AudioSource))
				field.SetValue (soundManager, Sound (sounds, field.Name));
			else if (field.FieldType == typeof(AudioSource[]))
			{
				// Arrays get five sources, except girlGreeting, which gets one per girl. With
				// three girls the sources are girlGreeting0 to girlGreeting2.
				AudioSource[] sources = new AudioSource[field.Name == "girlGreeting" ? girlLocks.Length : 5];
				for (int i = 0; i < sources.Length; i++)
					sources [i] = Sound (sounds, field.Name + i);
				field.SetValue (soundManager, sources);
			}
		}

		// These manager objects sit at the root, each with one component, and are built in the
		// splash scene.
		Obj ("ZenvirixCMS", null).AddComponent<ZenvirixCMS> ();
		Obj ("ZenvirixAndroidInApps", null).AddComponent<ZenvirixAndroidInApps> ();
		Obj ("CrossPromotion", null).AddComponent<CrossPromotion> ();
		Obj ("NotifficationsManager", null).AddComponent<NotifficationsManager> ();
		Picture ("SplashLogo", null, "Textures/UI/Splash");

		// The splash animation's last frame loads the main menu.
		Host.Schedule (SplashTime, () => Application.LoadLevel ("MainScene"));
	}

	// Clips carry the "-Sound" or "-Voice" tag that SoundManager keeps one of each playing by.
	static AudioSource Sound (GameObject holder, string name)
	{
		AudioSource source = holder.AddComponent<AudioSource> ();
		// Here && binds tighter than ||, so the applyOnFace exclusion applies only to the "apply"
		// test. For example, "girlGreeting0" is a voice and becomes "girlGreeting0-Voice", while
		// "applyOnFace" becomes "applyOnFace-Sound".
		bool voice = name.StartsWith ("select") || name.Contains ("Arrival") || name.StartsWith ("girlGreeting") || name.StartsWith ("apply") && name != "applyOnFace";
		// backgroundMusic is the one clip left without a tag.
		source.clip = new AudioClip { name = name + (name == "backgroundMusic" ? "" : voice ? "-Voice" : "-Sound") };
		// Only these four names loop.
		source.loop = name == "backgroundMusic" || name == "applyOnFace" || name == "runningShower" || name == "steamFace";
		return source;
	}

	#endregion

	#region MAIN SCENE

	static void BuildMain ()
	{
		// The camera and event system come first, then the canvas with its MenuManager, which the
		// pop-ups below close through.
		CameraAndEvents ();
		GameObject canvas = Canvas ();
		MenuManager menu = canvas.GetComponent<MenuManager> ();
		MainMenuScript mainMenu = canvas.AddComponent<MainMenuScript> ();
		canvas.AddComponent<HelperScript> ();
		Label ("LogText", canvas.transform, "");

		Picture ("Background", canvas.transform, "Textures/Backgrounds/Main");
		Action ("PlayButton", canvas.transform, "playGame");
		// Action gives the button an empty Image, and this sets its sprite to the sound-on icon.
		Action ("SoundButton", canvas.transform, "setSound").GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Textures/UI/SoundOn");
		ButtonsScript crossPromotion = Action ("ButtonCrossPromotion", canvas.transform, "crossPromotionMainMenu");
		crossPromotion.gameObject.AddComponent<RawImage> ();
		// The icon changer gets two textures and a RawImage on the same object to show them on.
		crossPromotion.gameObject.AddComponent<OfferWallIconChanger> ().listOfIcons = new Texture[] { Resources.Load<Texture2D> ("Textures/OfferWall/Offline0"), Resources.Load<Texture2D> ("Textures/OfferWall/Offline1") };
		HouseBanner (canvas.transform);

		Transform popUps = canvas.transform.Find ("PopUps");
		GameObject offerWall = OfferWall (popUps, menu);
		// The interstitial's close button calls mainMenu.CloseInterstitial instead of the default
		// ClosePopUpMenu.
		GameObject interstitial = Panel (popUps, "PopUpInterstitial", menu, mainMenu.CloseInterstitial);
		GameObject picture = Obj ("InterstitialPicture", Content (interstitial));
		InterstitialLink link = picture.AddComponent<InterstitialLink> ();
		link.startInterstitial = Resources.Load<Texture2D> ("Textures/Interstitial/Start");
		link.exitInterstitial = Resources.Load<Texture2D> ("Textures/Interstitial/Exit");
		link.startInterstitialLink = "https://play.google.com/store/apps/details?id=com.example.house0";
		link.exitInterstitialLink = "https://play.google.com/store/apps/details?id=com.example.house1";
		// The link and the picture both start on the start interstitial.
		link.appLink = link.startInterstitialLink;
		picture.AddComponent<RawImage> ().texture = link.startInterstitial;
		picture.AddComponent<Button> ().onClick.AddListener (link.GetApp);

		// The menu's disabledObjects are exactly the two pop-ups built here.
		menu.disabledObjects = new GameObject[] { offerWall, interstitial };
	}

	#endregion

	#region GAME SCENE

	// Salons 1-3: type name, then per model its lock type and its number of colours.
	static readonly string[][] typeNames = {
		new string[] { "Pimples", "Cucumber", "FaceMask", "MoisturisingCreme" },
		new string[] { "Hair", "Eyes", "Lipstick" },
		new string[] { "Dress", "Shoes" },
		new string[] { "Necklace", "Earrings" }
	};

	/// <summary>
	/// This is indexed [salon][type][model], and each string is that model's lock type. Salon 0 is
	/// empty, so it gets no model or colour lists; its items are the tools built in TypeList. For
	/// example, modelLocks[2][0] has ten entries, so Dress gets ten models.
	/// </summary>
	static readonly string[][][] modelLocks = {
		new string[][] { },
		new string[][] { new string[] { "none", "level-2", "video" }, new string[] { "none", "special" }, new string[] { "none" } },
		new string[][] { new string[] { "none", "video", "level-2", "none", "none", "none", "none", "none", "none", "none" }, new string[] { "none", "video" } },
		new string[][] { new string[] { "none", "special" }, new string[] { "none", "level-3" } }
	};

	// Beauty tools: name, type, colour (the offsets in MobilePaint.DrawPattern and the cucumber rules use them).
	static readonly string[] tools = { "Pimples-Steam", "Pimples-Remove", "Cucumber-Slice", "FaceMask-GreenCreme", "FaceMask-Remove", "MoisturisingCreme-Apply" };
	/// <summary>
	/// Parallel to tools, each entry is [type, colour]. For example, "FaceMask-Remove" maps to type
	/// 2, colour 1.
	/// </summary>
	static readonly int[][] toolIndices = { new[] { 0, 0 }, new[] { 0, 1 }, new[] { 1, 0 }, new[] { 2, 0 }, new[] { 2, 1 }, new[] { 3, 0 } };

	/// <summary>
	/// Each id names a store button and is the value passed to BuyInApp.
	/// </summary>
	static readonly string[] storeItems = { "unlock_hair_salon", "unlock_wardrobe", "unlock_all_items", "unlock_accessories", "double_experience", "remove_ads" };

	static void BuildGame ()
	{
		CameraAndEvents ();
		GameObject canvas = Canvas ();
		MenuManager menu = canvas.GetComponent<MenuManager> ();
		Transform popUps = canvas.transform.Find ("PopUps");
		// GameScript sits on its own root object. Every reference it needs is assigned below,
		// before the scene starts running.
		GameScript game = Obj ("GameScript", null).AddComponent<GameScript> ();
		Transform scripts = Obj ("ScriptsHolder", canvas.transform).transform;

		Picture ("Background", canvas.transform, "Textures/Backgrounds/Salon");
		BuildGirl (game, canvas.transform);

		// Item lists: the type lists live in the holders until a salon shows them.
		Transform adLists = Obj ("NativeAdsHoldersHolder", canvas.transform).transform;
		Transform noAdLists = Obj ("NoAdsSrollHolder", canvas.transform).transform;
		ScrollControlScript typeScroll = ScrollView (scripts, "ActionTypeScrollbarScript", canvas.transform, "ActionTypeHolder", true, 4);
		ScrollView (scripts, "ActionModelScrollbarScript", canvas.transform, "ActionModelHolder", false, 3);
		ScrollView (scripts, "ActionColorScrollbarScript", canvas.transform, "ActionColorHolder", false, 3);
		// Each category gets two type lists: one with a native ad slot under adLists and one
		// without under noAdLists.
		game.actionTypesIcons = new GameObject[4];
		game.actionTypeIconsNoAds = new GameObject[4];
		for (int c = 0; c < 4; c++)
		{
			game.actionTypesIcons [c] = TypeList (c, adLists, true);
			game.actionTypeIconsNoAds [c] = TypeList (c, noAdLists, false);
		}
		game.actionModelsIcons = new GameScript.ActionModels[4];
		game.actionColorsIcons = new GameScript.ActionColors[4];
		for (int c = 0; c < 4; c++)
		{
			// The arrays are sized by modelLocks[c].Length, so category 0 gets zero-length arrays.
			game.actionModelsIcons [c] = new GameScript.ActionModels { types = new GameObject[modelLocks [c].Length] };
			game.actionColorsIcons [c] = new GameScript.ActionColors { types = new GameScript.ActionColorModels[modelLocks [c].Length] };
			for (int t = 0; t < modelLocks [c].Length; t++)
			{
				string[] locks = modelLocks [c] [t];
				GameObject models = List (typeNames [c] [t] + "Models", null, locks.Length);
				game.actionModelsIcons [c].types [t] = models;
				game.actionColorsIcons [c].types [t] = new GameScript.ActionColorModels { models = new GameObject[locks.Length] };
				for (int m = 0; m < locks.Length; m++)
				{
					Action (typeNames [c] [t] + "-Model" + m, models.transform, "actionModel", c, t, m, 0, locks [m]);
					// In category 1, every type except Eyes gets three colours; all other types
					// get two. So Hair has 3, while Eyes and Dress have 2.
					int colors = c == 1 && t != 1 ? 3 : 2;
					GameObject colorList = List (typeNames [c] [t] + "Colors" + m, null, colors);
					game.actionColorsIcons [c].types [t].models [m] = colorList;
					for (int k = 0; k < colors; k++)
						Action (typeNames [c] [t] + (k == colors - 1 && c == 1 ? "-Remove" : "-Color" + k), colorList.transform, "actionColor", c, t, m, k);
				}
			}
		}

		// The girl selector.
		ScrollControlScript girlScroll = ScrollView (scripts, "GirlSelectorScrollbarScript", canvas.transform, "GirlSelector", true, girlLocks.Length);
		// GirlSelectView is sized 200 per girl (600 for three) and becomes the ScrollRect's
		// content.
		Transform girls = List ("GirlSelectView", girlScroll.scrollRect.transform.Find ("ScrollViewHolder"), girlLocks.Length).transform;
		girlScroll.scrollRect.GetComponent<ScrollRect> ().content = girls.GetComponent<RectTransform> ();
		for (int i = 0; i < girlLocks.Length; i++)
		{
			// Girls use category 4, beyond the salon categories 0 to 3, with the girl's index as
			// the model index. Girl1's "video" lock gives her a Lock child.
			ButtonsScript girl = Action ("Girl" + i, girls, "initializeMakeover", 4, 0, i, 0, girlLocks [i]);
			girl.gameObject.AddComponent<Animator> ();
			girl.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Textures/GirlBase/0/" + i);
		}
		// The ad slot sits inside the selector's hidden holder and uses placement "GirlSelector".
		game.choseGirlAdHolder = NativeAdSlot ("ChoseGirlAdHolder", girlScroll.mainHolder.transform, "GirlSelector", true).gameObject;

		// Menus.
		game.menuHolder = Obj ("MenuHolder", canvas.transform);
		Action ("HomeButton", game.menuHolder.transform, "mainMenu");
		Action ("SoundButton", game.menuHolder.transform, "setSound").GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Textures/UI/SoundOn");
		Action ("StoreButton", game.menuHolder.transform, "openStore");
		Action ("ResetButton", game.menuHolder.transform, "showResetPopUp");
		Action ("CrossPromotionButton", game.menuHolder.transform, "crossPromotion");
		GameObject sideMenu = Obj ("SideMenu", game.menuHolder.transform);
		sideMenu.AddComponent<Animator> ();
		Action ("OpenMenuButton", sideMenu.transform, "openMenu");
		Action ("CloseMenuButton", sideMenu.transform, "closeMenu");

		// The screen arrows share the action changeScreens. The direction goes in the type index:
		// -1 for previous, +1 for next.
		game.screenHolder = Obj ("ScreenHolder", canvas.transform, false);
		ButtonsScript previous = Action ("PreviousScreenIcon", game.screenHolder.transform, "changeScreens", 0, -1);
		Action ("NextScreenIcon", game.screenHolder.transform, "changeScreens", 0, 1);
		game.tutorialNextScreen = Picture ("TutorialNextScreen", game.screenHolder.transform, "Textures/UI/TutorialHand", false).gameObject;

		game.levelHolder = Obj ("LevelHolder", canvas.transform);
		// The level label starts at "1" and the XP label starts empty.
		Label ("LevelText", game.levelHolder.transform, "1");
		Label ("XPText", game.levelHolder.transform, "");

		// The final screen, the tutorial pictures and the fade below all start inactive.
		game.finalScreenHolder = Obj ("FinalScreenHolder", canvas.transform, false);
		game.background = Picture ("Background", game.finalScreenHolder.transform, "Textures/Backgrounds/0").gameObject;
		Action ("ContestButton", game.finalScreenHolder.transform, "startContest");
		Action ("ChangeBackgroundButton", game.finalScreenHolder.transform, "changeBackground");
		Action ("ScreenshotButton", game.finalScreenHolder.transform, "takeScreenshot");

		game.tutorialClick = Obj ("TutorialClick", canvas.transform, false);
		game.tutorialClickPart = new GameObject[4];
		for (int i = 0; i < 4; i++)
			game.tutorialClickPart [i] = Picture ("TutorialClickPart" + i, game.tutorialClick.transform, "Textures/UI/TutorialHand", false).gameObject;
		game.tutorialDrag = Picture ("TutorialDrag", canvas.transform, "Textures/UI/TutorialHand", false).gameObject;
		game.fadeHolder = Picture ("FadeHolder", canvas.transform, "Textures/UI/Fade", false).gameObject;
		HouseBanner (canvas.transform);

		GameObject screenShot = Obj ("ScreenShot", null);
		game.screenShot = screenShot.AddComponent<TakeScreenShotAndSave> ();
		// Screenshots are saved under the "Makeover" directory name.
		game.screenShot.directoryName = "Makeover";

		// Pop-ups, at the indices that their callers use.
		GameObject[] panels = new GameObject[11];
		panels [0] = Panel (popUps, "PopUpReset", menu);
		Header (panels [0], "Are you sure you want to reset the progress?");
		ButtonsScript reset = Action ("YesButton", Content (panels [0]), "resetProgress");
		// YesButton runs resetProgress first, then closes the panel; the lambda reads panels[0] at
		// click time.
		reset.GetComponent<Button> ().onClick.AddListener (() => menu.ClosePopUpMenu (panels [0]));

		panels [1] = Panel (popUps, "PopUpContest", menu);
		// This replaces the closePopUp action that Panel gave the close button.
		panels [1].transform.Find ("AnimationHolder/Body/CloseButton").GetComponent<ButtonsScript> ().actionName = "closePopUpContest";
		Label ("PlaceText", Content (panels [1]), "");
		// The video offer and the result both start inactive.
		Transform offer = Obj ("VideoOffer", Content (panels [1]), false).transform;
		Action ("WatchVideoButton", offer, "contestWatchVideo");
		Action ("NoVideoButton", offer, "contestNotWatchVideo");
		Transform result = Obj ("Result", Content (panels [1]), false).transform;
		Label ("ResultText", result, "");
		Action ("CloseContestButton", result, "closeContest");
		game.contestAdHolder = NativeAdSlot ("ContestAdHolder", Content (panels [1]), "Contest", true).gameObject;

		panels [2] = Panel (popUps, "PopUpStore", menu);
		Transform store = Obj ("ScrollView", Obj ("ContentBg", Content (panels [2])).transform).transform;
		foreach (string id in storeItems)
		{
			// C# gives each foreach iteration a fresh id, so each button buys its own item.
			Button item = Btn (id, store, () => ZenvirixAndroidInApps.Instance.BuyInApp (id));
			Label ("PriceInner", Obj ("Price", item.transform).transform, "");
			Obj ("Bought", item.transform, false);
		}

		// Slots 3, 5 and 6 of panels stay null and are passed on in disabledObjects.
		panels [4] = OfferWall (popUps, menu);

		panels [7] = Panel (popUps, "PopUpSalonReset", menu);
		Header (panels [7], "");
		ButtonsScript resetSalon = Action ("YesButton", Content (panels [7]), "resetProgress");
		// On the salon reset, the listeners run in this order: resetProgress, then the
		// previous-screen action, then the close.
		resetSalon.GetComponent<Button> ().onClick.AddListener (previous.ButtonClick);
		resetSalon.GetComponent<Button> ().onClick.AddListener (() => menu.ClosePopUpMenu (panels [7]));

		panels [8] = Panel (popUps, "PopUpLevelLock", menu);
		Header (panels [8], "");
		panels [9] = Panel (popUps, "PopUpCantBuy", menu);
		Header (panels [9], "");
		panels [10] = Panel (popUps, "SpecialItemsPopUp", menu);
		Header (panels [10], "You will get all of these items:");
		Action ("BuyButton", Content (panels [10]), "buySpecialItems");
		// This is the same array, null slots included.
		menu.disabledObjects = panels;
	}

	static void BuildGirl (GameScript game, Transform canvas)
	{
		GameObject wrapper = Obj ("GirlHolderWrapper", canvas);
		// Anchors from 0 to 1 stretch the wrapper over the whole canvas.
		wrapper.GetComponent<RectTransform> ().anchorMin = Vector2.zero;
		wrapper.GetComponent<RectTransform> ().anchorMax = Vector2.one;
		game.girlHolderOuter = Obj ("GirlHolderOuter", wrapper.transform, false);
		RectTransform girlRect = game.girlHolderOuter.GetComponent<RectTransform> ();
		girlRect.anchorMin = girlRect.anchorMax = new Vector2 (0.5f, 1);
		// Anchored at top centre, -640 is half of the canvas's 1280 height, which puts the girl at
		// the vertical middle.
		girlRect.anchoredPosition = new Vector2 (0, -640);
		ButtonsScript outer = game.girlHolderOuter.AddComponent<ButtonsScript> ();
		Trigger (game.girlHolderOuter, EventTriggerType.PointerDown, data => outer.ButtonBeforeDrag ());
		Trigger (game.girlHolderOuter, EventTriggerType.BeginDrag, data => outer.ButtonStartDrag ());
		Trigger (game.girlHolderOuter, EventTriggerType.Drag, data => outer.ButtonDrag ());
		// Unlike DragItem, the girl's own EndDrag passes false.
		Trigger (game.girlHolderOuter, EventTriggerType.EndDrag, data => outer.ButtonEndDrag (false));
		game.girlHolder = Obj ("GirlHolder", game.girlHolderOuter.transform);
		Transform parts = Obj ("AnimationHolder", game.girlHolder.transform).transform;

		Picture ("GirlBody", parts, "Textures/GirlBase/1/0");
		Picture ("GirlEyelids", parts, "Textures/GirlBase/empty");
		// These part names differ from typeNames: salon 0 has no Cucumber, and salon 2 adds Pants.
		// Each part object is named "Girl" plus the part, such as GirlFaceMask.
		string[][] salonParts = {
			new string[] { "Pimples", "FaceMask", "MoisturisingCreme" },
			new string[] { "Hair", "Eyes", "Lipstick" },
			new string[] { "Dress", "Pants", "Shoes" },
			new string[] { "Necklace", "Earrings" }
		};
		game.salonParts = new GameScript.SalonParts[4];
		for (int c = 0; c < 4; c++)
		{
			game.salonParts [c] = new GameScript.SalonParts { parts = new GameObject[salonParts [c].Length] };
			for (int i = 0; i < salonParts [c].Length; i++)
				game.salonParts [c].parts [i] = Picture ("Girl" + salonParts [c] [i], parts, "Textures/" + salonParts [c] [i] + "/default").gameObject;
		}
		// The cucumbers are inactive drag items with all indices 0. Their icon paths follow their
		// names.
		game.cucumberLeft = DragItem ("GirlCucumberLeft", parts, 0, 0, 0, false).gameObject;
		game.cucumberRight = DragItem ("GirlCucumberRight", parts, 0, 0, 0, false).gameObject;

		// The painting canvas: a quad in front of the camera with the mask material's two textures.
		game.girlDraw = Obj ("GirlDraw", null, false);
		game.girlDraw.AddComponent<MeshFilter> ();
		// The material carries the shader name "CanvasMask" and the two texture slots _MainTex and
		// _MaskTex.
		game.girlDraw.AddComponent<MeshRenderer> ().material = new Material ("CanvasMask", "_MainTex", "_MaskTex");
		ixbeZa.MobilePaint paint = game.girlDraw.AddComponent<ixbeZa.MobilePaint> ();
		paint.customBrushes = new Texture2D[] { Resources.Load<Texture2D> ("Textures/Brushes/Round") };
		paint.drawMode = ixbeZa.DrawMode.Pattern;
		paint.useAdditiveColors = false;
		// The clear colour is fully transparent black.
		paint.clearColor = new Color32 (0, 0, 0, 0);
		paint.paintLayerMask = 1;
		paint.brushSize = 24;
		paint.connectBrushStokes = false;
	}

	static ButtonsDragScript DragItem (string name, Transform parent, int type, int model, int color, bool active = true)
	{
		// Program's drag sends PointerDown, then BeginDrag on the first of six steps, then Drag on
		// each step, then EndDrag. The triggers below pass each of these to the script.
		GameObject go = Obj (name, parent, active);
		go.AddComponent<Image> ().sprite = Resources.Load<Sprite> ("Textures/Beauty/Icons/" + name);
		ButtonsDragScript drag = go.AddComponent<ButtonsDragScript> ();
		drag.typeIndex = type;
		drag.modelIndex = model;
		drag.colorIndex = color;
		Trigger (go, EventTriggerType.PointerDown, data => drag.ButtonBeforeDrag ());
		Trigger (go, EventTriggerType.BeginDrag, data => drag.ButtonStartDrag ());
		Trigger (go, EventTriggerType.Drag, data => drag.ButtonDrag ());
		Trigger (go, EventTriggerType.EndDrag, data => drag.ButtonEndDrag (true));
		return drag;
	}

	static GameObject TypeList (int category, Transform holder, bool withAd)
	{
		// Category 0's list is sized for typeNames[0].Length plus 2, which is 6, one per tool.
		// Other lists are sized by their type count. Names look like "ActionTypes2Ads".
		GameObject list = List ("ActionTypes" + category + (withAd ? "Ads" : ""), holder, typeNames [category].Length + (category == 0 ? 2 : 0));
		if (category == 0)
		{
			for (int i = 0; i < tools.Length; i++)
			{
				ButtonsDragScript tool = DragItem (tools [i], list.transform, toolIndices [i] [0], 0, toolIndices [i] [1]);
				// Tools use actionColor, since each one stands for a type and colour pair.
				tool.actionName = "actionColor";
				if (tools [i] == "Pimples-Steam")
					Obj ("Steam", tool.transform).AddComponent<ParticleSystem> ();
			}
		}
		else
		{
			for (int t = 0; t < typeNames [category].Length; t++)
				Action (typeNames [category] [t], list.transform, "actionType", category, t);
		}
		if (withAd)
			list.AddComponent<NativeAdsScrollHandler> ().nativeAds = new FacebookNativeAd[] { NativeAdSlot ("NativeAd", list.transform, "Salon" + category, false) };
		return list;
	}

	#endregion
}
