/*
 * Gives each Unity UI button a single click handler, ButtonClick, that branches on the per-button
 * actionName string and drives shared state on the GameScript singleton, SoundManager sounds,
 * MenuManager pop-ups and the two ScrollControlScript lists. The category, type, model and color
 * indices select one item in GameScript's nested icon and lock tables. Start records the resting
 * position and starts a coroutine that, after a short delay, resolves itemUnlocked from
 * itemLockType and GameScript's lock table, writes it back, saves it and refreshes the lock icon.
 * The four drag methods share the saved parent, anchors and position, so ButtonStartDrag must run
 * before ButtonDrag and ButtonEndDrag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ButtonsScript : MonoBehaviour
{
	/// <summary>
	/// Compared against fixed strings in ButtonClick. Most branches need an exact match, but the
	/// closePopUp and buySpecialItems branches match any name that contains those words, provided
	/// no earlier branch matched.
	/// </summary>
	public string actionName;
	/// <summary>
	/// Used as-is to index actionModelsIcons and actionColorsIcons, but minus one for
	/// itemLockStatus, so category 1 reads row 0. Category 4 uses the girl selector scrollbar for
	/// its lock icon.
	/// </summary>
	public int categoryIndex;
	public int typeIndex;
	public int modelIndex;
	public int colorIndex;

	/// <summary>
	/// Recognised values are empty or "none" (free), "special" (premium), or text containing
	/// "video" or "level". A level lock must contain '-' followed by the level, as in "level-5".
	/// </summary>
	public string itemLockType;
	/// <summary>
	/// Stays false until InitializeButton finishes, so a click before then treats the item as
	/// locked.
	/// </summary>
	[HideInInspector] public bool itemUnlocked;

	/// <summary>
	/// Saved by ButtonStartDrag and restored by ButtonEndDrag, because dragging moves the button
	/// under the Canvas.
	/// </summary>
	private Transform parent;
	/// <summary>
	/// Anchored position at drag start, put back when ButtonEndDrag is told to return to it.
	/// </summary>
	[HideInInspector] public Vector2 previousPos;
	/// <summary>
	/// Captured in Start before any drag. The category 4 reset reads it from girlHolderOuter's own
	/// ButtonsScript.
	/// </summary>
	[HideInInspector] public Vector2 defaultPos;
	private Vector2 prevAnchorMin;
	private Vector2 prevAnchorMax;
	private Vector3 firstClickMousePos;

	bool shouldDragItem = false;

	/// <summary>
	/// In the actionType branch, true turns GameScript.canLoadTextures off for this click.
	/// </summary>
	public bool interfaceButton;

	void Start()
	{
		// Recorded here so a later reset can snap a dragged object back to where the layout put
		// it.
		defaultPos=transform.GetComponent<RectTransform>().anchoredPosition;
		StartCoroutine(InitializeButton());
	}

	IEnumerator InitializeButton()
	{
		// Waits one frame's length in seconds, taken from Time.deltaTime, not a fixed number of
		// frames.
		yield return new WaitForSeconds(Time.deltaTime);
		// An empty lock type skips the table entirely and unlocks the item.
		if(itemLockType!=string.Empty)
		{
			if(itemLockType=="none")
			{
				itemUnlocked=true;
			}
			else if(itemLockType.Contains("video") || itemLockType.Contains("level"))
			{
				// Reads the stored unlock state for this category, type and model.
				itemUnlocked=GameScript.Instance.itemLockStatus[categoryIndex-1][typeIndex][modelIndex];
			}
			// Every type except "special" is written back: "none" stores true, video and level
			// store the value just read, and any other text stores the default false.
			if(itemLockType!="special")
			{
				GameScript.Instance.itemLockStatus[categoryIndex-1][typeIndex][modelIndex]=itemUnlocked;
				// Saves the whole lock table after each button's write.
				GameScript.Instance.UpdateItemLockPlayerPrefs();
				string scrollbarName;
				// Category 4 lock icons live on the girl selector list and all other categories on
				// the model list.
				if(categoryIndex==4)
				{
					scrollbarName="GirlSelectorScrollbarScript";
				}else{
					scrollbarName="ActionModelScrollbarScript";
				}
				GameScript.Instance.SetItemLockIcon(scrollbarName,modelIndex,itemUnlocked);			
			}
		}else{
			itemUnlocked=true;
		}
	}

	/// <summary>
	/// Requests the store prices after two end-of-frame waits, so the request runs a couple of
	/// frames after openStore shows the store pop-up.
	/// </summary>
	IEnumerator SetStoreDelay()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		ZenvirixAndroidInApps.Instance.ReturnInAppPrices();
	}

	/// <summary>
	/// Only the first matching branch runs. buttonClick2 plays on every click before branching, so
	/// branches that play their own sound play two.
	/// </summary>
	public void ButtonClick()
	{
		SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick2);
		// An unlocked entry selects the girl and starts the makeover. A locked video entry opens a
		// rewarded video. Any other locked entry only plays sounds.
		if(actionName.Equals("initializeMakeover"))
		{
			if(itemUnlocked)
			{
				GameScript.Instance.currentSelectedGirl=modelIndex;
				StartCoroutine(GameScript.Instance.InitializeMakeover(true)); 
			}else if(itemLockType.Contains("video"))
			{
				ButtonWatchVideo();
			}

			if(gameObject.name.Contains("Girl"))
			{
				SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick1); 
			}	
		}else if(actionName.Equals("changeScreens"))
		{ 
			// Sets the girl wrapper's vertical offsets back to 0, undoing the 132 shift from the
			// category 1, type 0, model 5 selection.
			GameObject girlHolderWrapper=GameObject.Find("Canvas/GirlHolderWrapper");

			girlHolderWrapper.GetComponent<RectTransform>().offsetMin=new Vector2(girlHolderWrapper.GetComponent<RectTransform>().offsetMin.x,0f);
			girlHolderWrapper.GetComponent<RectTransform>().offsetMax=new Vector2(girlHolderWrapper.GetComponent<RectTransform>().offsetMax.x,0f);

			// A back icon (typeIndex -1) after at least one model click in this category either
			// goes back at once (category 4) or asks for confirmation. Every other case fades
			// straight to the screen given by typeIndex.
			if(GameScript.Instance.currentScreenClicks[GameScript.Instance.currentActionCategory]>0 && typeIndex==-1 && gameObject.name.Contains("PreviousScreenIcon"))
			{
				if(GameScript.Instance.currentActionCategory==4)
				{
					// In category 4 this path plays buttonClick3 and may show an interstitial
					// here, then does both again below, after the if.
					StartCoroutine(GameScript.Instance.ChangeScreenFade(-1));	
					SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick3);
					if(GameScript.Instance.shouldShowAds)
					{
						ZenvirixCMS.Instance.ShowInterstitial(2);
					}	
				}else{
					// Builds the confirmation question from the current category: 0 Beauty, 1 Hair
					// and Makeup, 2 Wardrobe, 3 Accessories.
					string displaySalonName="Are you sure you want to reset the progress of ";
					if(GameScript.Instance.currentActionCategory==0)
					{
						displaySalonName+="the Beauty Salon?";
					}else if(GameScript.Instance.currentActionCategory==1)
					{
						displaySalonName+="the Hair and Makeup Salon?";
					}else if(GameScript.Instance.currentActionCategory==2)
					{
						displaySalonName+="the Wardrobe Salon?";
					}else if(GameScript.Instance.currentActionCategory==3)
					{
						displaySalonName+="the Accessories Salon?";
					}
					// Pop-up 7 in MenuManager.disabledObjects is the reset confirmation, and its
					// header text is replaced before it is shown.
					GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[7].transform.Find("AnimationHolder/Body/ContentHolder/TextBG/TextHeader").GetComponent<Text>().text=displaySalonName;
					GameObject.Find("Canvas").GetComponent<MenuManager>().ShowPopUpMenu(GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[7]);
				} 
			}else{
				StartCoroutine(GameScript.Instance.ChangeScreenFade(typeIndex)); 
			}
			SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick3);
			if(GameScript.Instance.shouldShowAds)
			{
				ZenvirixCMS.Instance.ShowInterstitial(2);
			}
		}else if(actionName.Equals("actionType"))
		{
			GameScript.Instance.canLoadTextures=!interfaceButton;

			string splitName;
			// A type whose model icon holder has more than one child opens the model list.
			// Otherwise the single model is applied at once, and the color list opens only if that
			// model has more than one color.
			if(GameScript.Instance.actionModelsIcons[categoryIndex].types[typeIndex].transform.childCount>1)
			{
				GameObject.Find("ActionModelScrollbarScript").GetComponent<ScrollControlScript>().SetScrollView(actionName,categoryIndex,typeIndex,modelIndex);
				GameObject.Find("ActionColorScrollbarScript").GetComponent<ScrollControlScript>().mainHolder.SetActive(false);	
				splitName=gameObject.name;
			}else{
				GameObject.Find("ActionModelScrollbarScript").GetComponent<ScrollControlScript>().mainHolder.SetActive(false);
				if(GameScript.Instance.actionColorsIcons[categoryIndex].types[typeIndex].models[modelIndex].transform.childCount>1)
				{
					GameObject.Find("ActionColorScrollbarScript").GetComponent<ScrollControlScript>().SetScrollView("actionModel",categoryIndex,typeIndex,modelIndex);
				}else{ 
					GameObject.Find("ActionColorScrollbarScript").GetComponent<ScrollControlScript>().mainHolder.SetActive(false);
				}		
				// Split on the '-' character keeps the text before the first dash, e.g.
				// "LipGloss-Type" gives "LipGloss". A name with no dash is kept whole.
				splitName=gameObject.name.Split("-"[0])[0];
				GameScript.Instance.SetGirlTexture(categoryIndex,typeIndex,modelIndex,0,splitName);
				if(splitName.Equals("LipGloss"))
				{ 
					// LipGloss is the only type whose direct application awards XP here.
					GameScript.Instance.AddXP();
				}
				GameScript.Instance.currentActionType=typeIndex;
				GameScript.Instance.currentActionModel=modelIndex;
			}
			SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick4);
			ZenvirixCMS.Instance.LogFlurryEvent("SubsectionClicked","SubsectionName",gameObject.name);
		
			// Chooses a selection sound from the object name, skipping "Remove" buttons except for
			// Hairstyle.
			if(gameObject.name.Contains("Hairstyle"))
			{
				SoundManager.Instance.PlaySound(SoundManager.Instance.selectHairstyle); 
			}else if(gameObject.name.Contains("EyesOutline") && !gameObject.name.Contains("Remove"))
			{
				SoundManager.Instance.PlaySound(SoundManager.Instance.selectEyeliner); 
			}else if(gameObject.name.Contains("EyeShadow") && !gameObject.name.Contains("Remove"))
			{
				SoundManager.Instance.PlaySound(SoundManager.Instance.selectEyeShadow); 
			}else if(gameObject.name.Contains("Eyelashes") && !gameObject.name.Contains("Remove"))
			{
				SoundManager.Instance.PlaySound(SoundManager.Instance.selectEyelashes); 
			}else if(gameObject.name.Contains("Lipstick") && !gameObject.name.Contains("Remove"))
			{
				SoundManager.Instance.PlaySound(SoundManager.Instance.selectLipstick); 
			}

			// Tutorial step 0 in category 1 ends when a type is clicked, and step 1 starts.
			if(GameScript.Instance.tutorialClick.activeSelf && GameScript.Instance.tutorialClickPart[0].activeSelf && GameScript.Instance.currentActionCategory==1)
			{
				GameScript.Instance.tutorialClickPart[0].SetActive(false);
				Debug.Log("START1");
				StartCoroutine(GameScript.Instance.TutorialClick(0,1));
			}

			//HACK TO STOP PAINT TEXTURES FROM GOING TO 0 WHEN CHANGING ACTION TYPE
			if(categoryIndex!=0 && splitName!="Hair")
			{
				// Disables the paint component for every category except 0 unless splitName is
				// exactly "Hair". On the multi-model path splitName is the full object name.
				GameScript.Instance.girlDraw.GetComponent<ixbeZa.MobilePaint>().enabled=false;
			}
		
		}else if(actionName.Equals("actionModel"))
		{
			GameScript.Instance.canLoadTextures=true;
			if(itemUnlocked)
			{
				// Category 1, type 0, model 5 raises the girl wrapper by 132 units at both edges.
				// Every other category 1 model resets the offsets to 0.
				if(categoryIndex==1)
				{
					GameObject girlHolderWrapper=GameObject.Find("Canvas/GirlHolderWrapper");
					if(modelIndex==5 && typeIndex==0)
					{
						girlHolderWrapper.GetComponent<RectTransform>().offsetMin=new Vector2(girlHolderWrapper.GetComponent<RectTransform>().offsetMin.x,132f);
						girlHolderWrapper.GetComponent<RectTransform>().offsetMax=new Vector2(girlHolderWrapper.GetComponent<RectTransform>().offsetMax.x,132f);
					
					}else{
						girlHolderWrapper.GetComponent<RectTransform>().offsetMin=new Vector2(girlHolderWrapper.GetComponent<RectTransform>().offsetMin.x,0f);
						girlHolderWrapper.GetComponent<RectTransform>().offsetMax=new Vector2(girlHolderWrapper.GetComponent<RectTransform>().offsetMax.x,0f);
					}
				}	
				//IF THE MODEL IS A PREMIUM ITEM
				if(itemLockType.Contains("special"))
				{
					// Premium models never open the color list.
					GameObject.Find("ActionColorScrollbarScript").GetComponent<ScrollControlScript>().mainHolder.SetActive(false);
				}else{
					// The color list opens only when the model's color icon holder has more than
					// one child.
					if(GameScript.Instance.actionColorsIcons[categoryIndex].types[typeIndex].models[modelIndex].transform.childCount>1)
					{
						GameObject.Find("ActionColorScrollbarScript").GetComponent<ScrollControlScript>().SetScrollView(actionName,categoryIndex,typeIndex,modelIndex);
					}else{
						GameObject.Find("ActionColorScrollbarScript").GetComponent<ScrollControlScript>().mainHolder.SetActive(false);
					}	
				}
				string splitName=gameObject.name.Split("-"[0])[0];
				GameScript.Instance.SetGirlTexture(categoryIndex,typeIndex,modelIndex,0,splitName);

				// Stores the full selection so GameScript knows what was last applied.
				GameScript.Instance.previousActionCategory=categoryIndex;
				GameScript.Instance.currentActionType=typeIndex;
				GameScript.Instance.currentActionModel=modelIndex;
				if(gameObject.name.Contains("Eyes-Model"))
				{
					SoundManager.Instance.PlaySound(SoundManager.Instance.selectEyes);
				}
				SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick4);

				// In categories 2 and 3 the counter cycles 0 to 4, and a random wardrobe clip
				// plays when it is 4 before the increment, so every fifth selection. Random.Range
				// with ints excludes 5, giving clips 0 to 4.
				if(categoryIndex>1 && categoryIndex<4)
				{
					if(GameScript.Instance.wardrobeSoundCounter==4)
					{
						SoundManager.Instance.PlaySound(SoundManager.Instance.selectWardrobe[UnityEngine.Random.Range(0,5)]);
					}
					GameScript.Instance.wardrobeSoundCounter=(GameScript.Instance.wardrobeSoundCounter+1)%5;
				}

				//ACTIVATE COLLIDERS FOR CERTAIN ITEMS
				if(categoryIndex==2 && typeIndex==0)
				{
					// For category 2, type 0, models 9 to 14, 17, 20 and 22 call
					// PantsEnableDisable(false), and every other model calls it with true.
					if((modelIndex>=9 && modelIndex<=14) || modelIndex==17 || modelIndex==20 || modelIndex==22)
					{
						GameScript.Instance.PantsEnableDisable(false);
					}else{
						GameScript.Instance.PantsEnableDisable(true);
					}
				}
				// Tutorial step 1 in category 1 ends on a model click, and step 2 starts.
				if(GameScript.Instance.tutorialClick.activeSelf && GameScript.Instance.tutorialClickPart[1].activeSelf && GameScript.Instance.currentActionCategory==1)
				{
					Debug.Log("START2");
					GameScript.Instance.tutorialClickPart[1].SetActive(false);
					StartCoroutine(GameScript.Instance.TutorialClick(0,2));
				}
			
				// The back icon in the changeScreens branch asks for confirmation only when this
				// count is above zero.
				GameScript.Instance.currentScreenClicks[GameScript.Instance.currentActionCategory]++;
			}else{
				if(itemLockType.Contains("video"))
				{
					ButtonWatchVideo();
				}else if(itemLockType.Contains("level"))
				{
					SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick3); 
					// For "level-5" this yields "5", shown in pop-up 8.
					string unlockLevel=itemLockType.Split("-"[0])[1];
					GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[8].transform.Find("AnimationHolder/Body/ContentHolder/TextBG/TextHeader").GetComponent<Text>().text="This item will unlock at level "+unlockLevel+". You can also buy it from the shop if you don't want to wait.";
					GameObject.Find("Canvas").GetComponent<MenuManager>().ShowPopUpMenu(GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[8]);
				}else if(itemLockType.Contains("special"))
				{
					// canBuyInApp gates the premium pop-up (index 10). Without it, a connection
					// message is shown.
					if(ZenvirixAndroidInApps.canBuyInApp)
					{
						GameObject.Find("Canvas").GetComponent<MenuManager>().ShowPopUpMenu(GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[10]);
					}else{
						ZenvirixAndroidInApps.Instance.CantBuyPopUp("Cannot connect to the store. Please check your internet connection and try again.");
					}
				}
			}	
		}else if(actionName.Equals("actionColor"))
		{
			GameScript.Instance.canLoadTextures=true;
			string splitName=gameObject.name.Split("-"[0])[0];
			// Unlike the model branch, this passes the real colorIndex.
			GameScript.Instance.SetGirlTexture(categoryIndex,typeIndex,modelIndex,colorIndex,splitName);
			SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick4);
			// XP is awarded for every category except 0, and except category 1 type 0.
			if(categoryIndex!=0)
			{
				if(categoryIndex==1 && typeIndex==0)
				{}else{
					GameScript.Instance.AddXP();
				}
			}
			// Remove buttons close both lists and log the same analytics event as a type click.
			if(gameObject.name.Contains("Remove"))
			{
				GameObject.Find("ActionModelScrollbarScript").GetComponent<ScrollControlScript>().mainHolder.SetActive(false);
				GameObject.Find("ActionColorScrollbarScript").GetComponent<ScrollControlScript>().mainHolder.SetActive(false);
				SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick4	);
				ZenvirixCMS.Instance.LogFlurryEvent("SubsectionClicked","SubsectionName",gameObject.name);

			}

			// Tutorial step 2 in category 1 ends on a color click, and step 3 starts.
			if(GameScript.Instance.tutorialClick.activeSelf && GameScript.Instance.tutorialClickPart[2].activeSelf && GameScript.Instance.currentActionCategory==1)
			{
				Debug.Log("START3");
				GameScript.Instance.tutorialClickPart[2].SetActive(false);
				StartCoroutine(GameScript.Instance.TutorialClick(0,3));
			}

			GameScript.Instance.previousActionCategory=categoryIndex;
			GameScript.Instance.currentActionType=typeIndex;
			GameScript.Instance.currentActionModel=modelIndex;
			GameScript.Instance.currentActionColor=colorIndex;
		}else if(actionName.Equals("playGame"))
		{
			// A static field keeps the target scene across the load of the preload scene.
			PreloadScript.nextScene="GameScene";
			Application.LoadLevel("PreloadScene");
		}else if(actionName.Equals("mainMenu"))
		{ 
			ZenvirixCMS.Instance.HideBanner();
			PreloadScript.nextScene="MainScene";
			Application.LoadLevel("PreloadScene");
		}else if(actionName.Equals("showMainMenuPopUp"))
		{ 
			SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick3);
		}else if(actionName.Equals("openMenu"))
		{ 
			SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick2);
			// Plays the named state on the Animator of the button's parent.
			gameObject.transform.parent.GetComponent<Animator>().Play("OpenMenu");
		}else if(actionName.Equals("closeMenu"))
		{
			SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick2); 
			gameObject.transform.parent.GetComponent<Animator>().Play("CloseMenu");
		}else if(actionName.Equals("openStore"))
		{
			// The store opens only when canBuyInApp is true, and prices are requested after the
			// pop-up appears.
			if(ZenvirixAndroidInApps.canBuyInApp)
			{
				SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick3);
				GameObject.Find("Canvas").GetComponent<MenuManager>().ShowPopUpMenu(GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[2]);
				StartCoroutine(SetStoreDelay());
			}else{
				ZenvirixAndroidInApps.Instance.CantBuyPopUp("Cannot connect to the store. Please check your internet connection and try again.");
			}
		}else if(actionName.Equals("takeScreenshot"))
		{
			GameScript.Instance.TakeScreenshot();
		}else if(actionName.Equals("setSound"))
		{
			// Passes this button so SoundManager can act on it.
			SoundManager.Instance.SetSound(gameObject,true);
			SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick3);
		}else if(actionName.Equals("showResetPopUp"))
		{ 
			SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick3);
			GameObject.Find("Canvas").GetComponent<MenuManager>().ShowPopUpMenu(GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[0]);
		}else if(actionName.Equals("resetProgress"))
		{ 
			GameScript.Instance.canLoadTextures=true;
			// Categories 0 and 1 run the click tutorial, so a reset there hides and stops it.
			if(GameScript.Instance.currentActionCategory<2)
			{
				Debug.Log("BASTARD");
				GameScript.Instance.tutorialClick.SetActive(false);
				Debug.Log("Stop!STAHP!");
				GameScript.Instance.StopClickTutorial();
			}

			// Categories 0 to 3 restore the girl's defaults for that category, passed as text, and
			// zero its click count so the back icon stops asking. Category 4 instead moves the
			// girl holder back to its Start position and resets the background.
			if(GameScript.Instance.currentActionCategory<4)
			{
				GameScript.Instance.SetDefaultGirlValues(GameScript.Instance.currentActionCategory.ToString());
				GameScript.Instance.currentScreenClicks[GameScript.Instance.currentActionCategory]=0; 
			}else{
				GameScript.Instance.girlHolderOuter.GetComponent<RectTransform>().anchoredPosition=GameScript.Instance.girlHolderOuter.GetComponent<ButtonsScript>().defaultPos;
				GameScript.Instance.currentBackground=-1;
				GameScript.Instance.ChangeBackground();
				GameObject.Find("Canvas").GetComponent<MenuManager>().ClosePopUpMenu(GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[0]);
			} 
		}else if(actionName.Equals("changeBackground"))
		{ 	
			SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick3);
			GameScript.Instance.ChangeBackground();
			if(GameScript.Instance.shouldShowAds)
			{
				ZenvirixCMS.Instance.ShowInterstitial(9);
			}
		}else if(actionName.Equals("startContest"))
		{
			//CHECK IF YOU CAN CLICK ON THE BUTTON AT THE TOP OR NOT//STILL SLIDING
			if(GameScript.Instance.canOpenContest)
			{
				SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick3);
				// A contest is started only while canOpenContest is true.
				StartCoroutine(GameScript.Instance.StartContest());
			}
		}else if(actionName.Equals("contestWatchVideo"))
		{
			// canBuyInApp also decides whether a contest video is offered. Without it, the contest
			// continues as if the video was declined.
			if(ZenvirixAndroidInApps.canBuyInApp)
			{
				ZenvirixCMS.Instance.ShowVideoReward(4);
			}else{
				ZenvirixAndroidInApps.Instance.CantBuyPopUp("Video is currently not available.");
				GameScript.Instance.ContestWatchVideo(false);
			}
		}else if(actionName.Equals("contestNotWatchVideo"))
		{
			GameScript.Instance.ContestWatchVideo(false);
		}else if(actionName.Equals("closeContest"))
		{ 
			GameScript.Instance.CloseContest();
		}else if(actionName.Equals("crossPromotion"))
		{ 
			GameObject.Find("Canvas").GetComponent<MenuManager>().ShowPopUpMenu(GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[4]);
			SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick1);
		}else if(actionName.Equals("crossPromotionMainMenu"))
		{
			GameObject.Find("Canvas").GetComponent<MenuManager>().ShowPopUpMenu(GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[0]);
			SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick1);
		}else if(actionName.Contains("closePopUp"))
		{
			SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick2);
			if(actionName.Contains("Contest"))
			{
				GameScript.Instance.isContestOpen=false;
				if(GameScript.Instance.shouldShowAds)
				{
					ZenvirixCMS.Instance.ShowInterstitial(8);
				}
			}
		}else if(actionName.Contains("buySpecialItems"))
		{
			if(ZenvirixAndroidInApps.canBuyInApp)
			{
				// Starts the purchase with product id "special_collection", then closes the pop-up
				// found by name.
				ZenvirixAndroidInApps.Instance.BuyInApp("special_collection");
				GameObject.Find("Canvas").GetComponent<MenuManager>().ClosePopUpMenu(GameObject.Find("SpecialItemsPopUp"));
			}else{
				ZenvirixAndroidInApps.Instance.CantBuyPopUp("Cannot connect to the store. Please check your internet connection and try again.");
			}
		}

	
	}

	public void ButtonBeforeDrag()
	{
		// Stores the press position for ButtonStartDrag.
		firstClickMousePos=Input.mousePosition;
	}
	public void ButtonStartDrag()
	{
		// Any object may be dragged except GirlHolderOuter, which may be dragged only in category
		// 4.
		if(!gameObject.name.Contains("GirlHolderOuter") || (gameObject.name.Contains("GirlHolderOuter") && GameScript.Instance.currentActionCategory==4))
		{
			parent=transform.parent;
			previousPos=transform.GetComponent<RectTransform>().anchoredPosition;
			prevAnchorMin=transform.GetComponent<RectTransform>().anchorMin;
			prevAnchorMax=transform.GetComponent<RectTransform>().anchorMax;
			// Zero anchors put the origin at the parent's bottom-left corner. Reparenting to the
			// Canvas keeps the world position, so ButtonDrag can set canvas coordinates directly.
			transform.GetComponent<RectTransform>().anchorMin=Vector2.zero;
			transform.GetComponent<RectTransform>().anchorMax=Vector2.zero;
			
			transform.SetParent(GameObject.Find("Canvas").transform,true);
		}
	}
	public void ButtonDrag()
	{
		if(!gameObject.name.Contains("GirlHolderOuter") || (gameObject.name.Contains("GirlHolderOuter") && GameScript.Instance.currentActionCategory==4))
		{
			// Scales screen pixels to canvas units. With a canvas 1080 wide on a 540-pixel screen,
			// mouse x 100 becomes 200.
			float x=(GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.x/Screen.width)*Input.mousePosition.x;
			float y=(GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.y/Screen.height)*Input.mousePosition.y;
			
			transform.GetComponent<RectTransform>().anchoredPosition=new Vector2(x,y);
		}
	}
	
	public void ButtonEndDrag(bool backToPrevPos)
	{
		if(!gameObject.name.Contains("GirlHolderOuter") || (gameObject.name.Contains("GirlHolderOuter") && GameScript.Instance.currentActionCategory==4))
		{
			// Restores the parent and anchors saved at drag start, keeping the current world
			// position.
			transform.SetParent(parent,true);
			transform.GetComponent<RectTransform>().anchorMin=prevAnchorMin;
			transform.GetComponent<RectTransform>().anchorMax=prevAnchorMax;
			if(backToPrevPos)
			{
				transform.GetComponent<RectTransform>().anchoredPosition=previousPos;
			}else{
				// Subtracts half the canvas width and the full canvas height from the position.
				// With a 1080×1920 canvas, (600, 1000) becomes (60, -920).
				transform.GetComponent<RectTransform>().anchoredPosition-=new Vector2(GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.x/2,GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.y);
			}
		}
	}

	public void ButtonWatchVideo()
	{
		// Records the item as "category-type-model", e.g. "2-0-11", before asking for rewarded
		// video 3.
		GameScript.Instance.currentWatchVideoItem=categoryIndex+"-"+typeIndex+"-"+modelIndex;
		ZenvirixCMS.Instance.ShowVideoReward(3);
	}
}
