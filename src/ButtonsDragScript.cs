/*
 * Handles clicks and drags on one game button whose inspector fields pick the action and the
 * catalogue item (category, type, model, color). A pointer press stores its position, and at drag
 * start the gesture's direction decides the rest: a mostly vertical move drags the item itself
 * over the canvas, while a mostly horizontal move is passed on to the parent list's ScrollRect.
 * Two sets of handlers run side by side and share shouldDragItem and buttonSelected. The public
 * Button* methods move the item, apply its selection through ButtonClick and restore it
 * afterwards, while the interface handlers play sounds and particles and forward scroll drags. A
 * drag still open when the app pauses or loses focus is closed by the same end-of-drag steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ixbeZa;

/// <summary>
/// Each instance serves one button. Most of the real work goes through the GameScript and
/// SoundManager singletons, and the scroll lists are found by GameObject name at call time.
/// </summary>
public class ButtonsDragScript : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler {
    /// <summary>
    /// Chooses the ButtonClick branch. Strings that match no branch do nothing.
    /// </summary>
    public string actionName;
    /// <summary>
    /// Indexes GameScript's icon tables directly. When itemLockType is non-empty, the lock table is
    /// indexed with categoryIndex - 1, so the value must then be at least 1. A value of 4 marks
    /// girl-selector buttons, which use the girl scrollbar instead of the action-type one.
    /// </summary>
    public int categoryIndex;
    public int typeIndex;
    public int modelIndex;
    public int colorIndex;
    /// <summary>
    /// An empty value means the item is always unlocked and nothing is stored. "none" unlocks it
    /// and stores that, and any value containing "video" or "level" reads the stored lock status.
    /// </summary>
    public string itemLockType;
    /// <summary>
    /// Set only by InitializeButton. It stays false until that coroutine has run, so early clicks
    /// treat the item as locked.
    /// </summary>
    [HideInInspector]
    public bool itemUnlocked;
	/// <summary>
	/// The layout container captured in Awake. The button returns to it after being lifted onto the
	/// Canvas during a drag.
	/// </summary>
	private Transform parent;
	public Vector2 previousPos;
    public Vector2 defaultPos;
	/// <summary>
	/// Anchors saved at drag start, because dragging sets both to zero. ButtonEndDrag puts them
	/// back.
	/// </summary>
	private Vector2 prevAnchorMin;
	private Vector2 prevAnchorMax;

    /// <summary>
    /// Pointer position at press time. ButtonStartDrag and OnBeginDrag compare the current pointer
    /// against it to choose between dragging and scrolling.
    /// </summary>
    private Vector3 firstClickMousePos;
    /// <summary>
    /// Decided once per drag at its start. It then gates every later drag step on both handler
    /// paths.
    /// </summary>
    private bool shouldDragItem;
    /// <summary>
    /// True from drag start until drag end. The focus and pause handlers use it to detect a drag
    /// left open.
    /// </summary>
    private bool buttonSelected;

	/// <summary>
	/// Captures the layout position and parent before any drag can reparent or move the button.
	/// </summary>
	void Awake() {
        defaultPos = transform.GetComponent<RectTransform>().anchoredPosition;
		parent = transform.parent;
	}
	
	/// <summary>
	/// Resets the position and starts the lock check. The check is a coroutine so GameScript has a
	/// moment to finish its own setup first.
	/// </summary>
	void Start () {
        transform.GetComponent<RectTransform>().anchoredPosition = defaultPos;
        StartCoroutine(InitializeButton());
	}

    /// <summary>
    /// Snaps the button back to its layout position whenever it is re-enabled, for example after
    /// being hidden mid-drag.
    /// </summary>
    void OnEnable() {
        transform.GetComponent<RectTransform>().anchoredPosition = defaultPos;
    }

    /// <summary>
    /// Regaining focus with a drag still open finishes that drag and sends the item home. Losing
    /// focus only silences the three looping sounds.
    /// </summary>
    void OnApplicationFocus(bool focusStatus) {
        if(focusStatus) {
            if(buttonSelected) {
                EndDragOnPause();
                ButtonEndDrag(true);

                SoundManager.Instance.applyOnFace.Stop();
                SoundManager.Instance.runningShower.Stop();
                SoundManager.Instance.steamFace.Stop();
            }
        } else {
            SoundManager.Instance.applyOnFace.Stop();
            SoundManager.Instance.runningShower.Stop();
            SoundManager.Instance.steamFace.Stop();
        }
    }

    /// <summary>
    /// Both branches stop the same three looping sounds. The held-button branch first ends the
    /// drag, just as OnEndDrag and ButtonEndDrag(true) would.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {

        if(pauseStatus) {

            if(buttonSelected) {
                EndDragOnPause();
                ButtonEndDrag(true);

                if(SoundManager.Instance.applyOnFace.isPlaying) {
                    SoundManager.Instance.applyOnFace.Stop();
                }
                if(SoundManager.Instance.runningShower.isPlaying) {
                    SoundManager.Instance.runningShower.Stop();
                }
                if(SoundManager.Instance.steamFace.isPlaying) {
                    SoundManager.Instance.steamFace.Stop();
                }
            } else {
                if(SoundManager.Instance.applyOnFace.isPlaying) {
                    SoundManager.Instance.applyOnFace.Stop();
                }
                if(SoundManager.Instance.runningShower.isPlaying) {
                    SoundManager.Instance.runningShower.Stop();
                }
                if(SoundManager.Instance.steamFace.isPlaying) {
                    SoundManager.Instance.steamFace.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Repeats the item branch of OnEndDrag for drags cut short by a pause or focus change. The
    /// callers then run ButtonEndDrag(true) so the item goes back to its slot.
    /// </summary>
    private void EndDragOnPause() {
        buttonSelected = false;
        string scrollbarName;
        if(categoryIndex == 4) {
            scrollbarName = "GirlSelectorScrollbarScript";
        } else {
            scrollbarName = "ActionTypeScrollbarScript";
        }

        // The part of the object name before the first '-', e.g. "Cucumber-2" gives "Cucumber". A
        // name without a dash yields the whole name.
        string actionTypeName = gameObject.name.Split('-')[0];
        if(actionTypeName == "Cucumber") {
            if(!GameScript.Instance.cucumberLeft.activeSelf) {
                GameScript.Instance.cucumberLeft.SetActive(true);
            } else if(!GameScript.Instance.cucumberRight.activeSelf) {
                GameScript.Instance.cucumberRight.SetActive(true);
            }
        }
        // The object name is checked here, as opposed to the prefix test above, so the two
        // cucumber items on the face take this step.
        if(gameObject.name.Contains("GirlCucumber")) {
            gameObject.GetComponent<RectTransform>().transform.position += new Vector3(0, 0, 16);
        }

        // Stops each looping sound that drag start began, by calling PlaySoundLooped with false,
        // and plays one-shot sounds for items that have them.
        SoundManager.Instance.PlaySound(SoundManager.Instance.pickUpItem);

        //stop all sounds regarding dragging items
        SoundManager.Instance.PlaySoundLooped(SoundManager.Instance.applyOnFace, false);
        if(gameObject.name.Contains("FaceMask-Remove")) {
            SoundManager.Instance.PlaySoundLooped(SoundManager.Instance.runningShower, false);
        } else if(gameObject.name.Contains("Pimples-Steam")) {
            SoundManager.Instance.PlaySoundLooped(SoundManager.Instance.steamFace, false);
        } else if(gameObject.name.Contains("Pimples-Remove")) {
            SoundManager.Instance.PlaySound(SoundManager.Instance.removePimples);
        } else if(gameObject.name.Contains("GreenCreme")) {
            SoundManager.Instance.PlaySound(SoundManager.Instance.applyFacialMask);
        } else if(gameObject.name.Contains("MoisturisingCreme")) {
            SoundManager.Instance.PlaySound(SoundManager.Instance.applyLastFacialCareItem);

            // The next-screen tutorial is offered only once. The PlayerPrefs key marks it as seen,
            // and the active check avoids starting it twice.
            if(!PlayerPrefs.HasKey("TutorialNextScreenWatched") && !GameScript.Instance.tutorialNextScreen.activeSelf) {
                StartCoroutine(GameScript.Instance.TutorialNextScreen(0));
            }
        }

        //animate particle effects
        if(gameObject.transform.childCount > 0) {
            gameObject.transform.GetChild(0).GetComponent<ParticleSystem>().Stop();
        }

        //add XP
        try {
            // An exception thrown while adding XP is caught and only logged, so the drag still
            // ends.
            GameScript.Instance.AddXP();
        } catch(Exception) {
            Debug.Log("ADD XP BROKE AGAIN!");
        }
    }

    private IEnumerator InitializeButton() {
        //wait for initialization
        yield return new WaitForSeconds(Time.deltaTime);

        // With "none" the stored entry is overwritten with true. With an unrecognised non-empty
        // type, itemUnlocked keeps its current value (false by default) and that value is stored.
        if(itemLockType != string.Empty) {
            if(itemLockType == "none") {
                itemUnlocked = true;
            } else if(itemLockType.Contains("video") || itemLockType.Contains("level")) {
                // The lock table is indexed as [category - 1][type][model]. For example, category
                // 2, type 0, model 3 reads itemLockStatus[1][0][3].
                itemUnlocked = GameScript.Instance.itemLockStatus[categoryIndex - 1][typeIndex][modelIndex];
            }
            // Writes the result back and persists every lock flag, so the "none" items are also
            // stored as unlocked.
            GameScript.Instance.itemLockStatus[categoryIndex - 1][typeIndex][modelIndex] = itemUnlocked;
            GameScript.Instance.UpdateItemLockPlayerPrefs();

            string scrollbarName;
            if(categoryIndex == 4) {
                scrollbarName = "GirlSelectorScrollbarScript";
            } else {
                scrollbarName = "ActionModelScrollbarScript";
            }
            // Lock icons sit in the model list, not the type list used for drag forwarding, except
            // for girl buttons.
            GameScript.Instance.SetItemLockIcon(scrollbarName, modelIndex, itemUnlocked);
        } else {
            // Buttons with no lock type are treated as unlocked without touching the stored table.
            itemUnlocked = true;
        }
    }

    #region UNITY_ONCLICK
    /// <summary>
    /// Called directly from the button and also from ButtonStartDrag, so a dragged item applies its
    /// selection as the drag begins.
    /// </summary>
    public void ButtonClick() {
        if(actionName == "initializeMakeover") {
            if(itemUnlocked) {
                GameScript.Instance.currentSelectedGirl = modelIndex;
                StartCoroutine(GameScript.Instance.InitializeMakeover(true));
            } else {
                if(itemLockType.Contains("video")) {
                    ButtonWatchVideo();
                }
            }
        } else if(actionName == "changeScreens") {
            GameScript.Instance.ChangeScreen(typeIndex);
        } else if(actionName == "actionType") {
            // A type with more than one model child opens the model list and hides the color list.
            // Otherwise the type's single model is applied at once with color 0.
            if(GameScript.Instance.actionModelsIcons[categoryIndex].types[typeIndex].transform.childCount > 1) {
                GameObject.Find("ActionModelScrollbarScript").GetComponent<ScrollControlScript>().SetScrollView(actionName, categoryIndex, typeIndex, modelIndex);
                GameObject.Find("ActionColorScrollbarScript").GetComponent<ScrollControlScript>().mainHolder.SetActive(false);
            } else {
                GameObject.Find("ActionModelScrollbarScript").GetComponent<ScrollControlScript>().mainHolder.SetActive(false);

                // With a single model, the color list opens only if that model has more than one
                // color child.
                if(GameScript.Instance.actionColorsIcons[categoryIndex].types[typeIndex].models[modelIndex].transform.childCount > 1) {
                    GameObject.Find("ActionColorScrollbarScript").GetComponent<ScrollControlScript>().SetScrollView("actionModel", categoryIndex, typeIndex, modelIndex);
                } else {
                    GameObject.Find("ActionColorScrollbarScript").GetComponent<ScrollControlScript>().mainHolder.SetActive(false);
                }

                string actionTypeName = gameObject.name.Split('-')[0];
                GameScript.Instance.SetGirlTexture(categoryIndex, typeIndex, modelIndex, 0, actionTypeName);
                GameScript.Instance.currentActionType = typeIndex;
                GameScript.Instance.currentActionModel = modelIndex;
            }
        } else if(actionName == "actionModel") {
            if(itemUnlocked) {
                if(GameScript.Instance.actionColorsIcons[categoryIndex].types[typeIndex].models[modelIndex].transform.childCount > 1) {
                    GameObject.Find("ActionColorScrollbarScript").GetComponent<ScrollControlScript>().SetScrollView(actionName, categoryIndex, typeIndex, modelIndex);
                } else {
                    GameObject.Find("ActionColorScrollbarScript").GetComponent<ScrollControlScript>().mainHolder.SetActive(false);
                }

                string actionTypeName = gameObject.name.Split('-')[0];
                GameScript.Instance.SetGirlTexture(categoryIndex, typeIndex, modelIndex, 0, actionTypeName);
                GameScript.Instance.previousActionCategory = categoryIndex;
                GameScript.Instance.currentActionType = typeIndex;
                GameScript.Instance.currentActionModel = modelIndex;

                //Add XP
                if(categoryIndex != 0 && !(categoryIndex == 1 && typeIndex == 0)) {
                    // XP is granted for every model choice except category 0 and type 0 of
                    // category 1.
                    GameScript.Instance.AddXP();
                }
            } else {
                if(itemLockType.Contains("video")) {
                    ButtonWatchVideo();
                }
            }
        } else if(actionName == "actionColor") {
            // Logs an analytics event with the button's object name as the subsection.
            ZenvirixCMS.Instance.LogFlurryEvent("SubsectionClicked", "SubsectionName", gameObject.name);
            string actionTypeName = gameObject.name.Split('-')[0];
            // Cucumber colors skip the texture change. Cucumber items are shown by enabling the
            // face objects at drag end.
            if(actionTypeName != "Cucumber") {
                GameScript.Instance.SetGirlTexture(categoryIndex, typeIndex, modelIndex, colorIndex, actionTypeName);
            }
            // Items whose name contains "Remove" close both lists after being applied.
            if(gameObject.name.Contains("Remove")) {
                GameObject.Find("ActionModelScrollbarScript").GetComponent<ScrollControlScript>().mainHolder.SetActive(false);
                GameObject.Find("ActionColorScrollbarScript").GetComponent<ScrollControlScript>().mainHolder.SetActive(false);
            }
            GameScript.Instance.previousActionCategory = categoryIndex;
            GameScript.Instance.currentActionType = typeIndex;
            GameScript.Instance.currentActionModel = modelIndex;
            GameScript.Instance.currentActionColor = colorIndex;
        } else if(actionName == "playGame") {
            // The target scene is stored in a static field and the preload scene is loaded, so the
            // load goes through PreloadScene.
            PreloadScript.nextScene = "GameScene";
            Application.LoadLevel("PreloadScene");
        } else if(actionName == "mainMenu") {
            ZenvirixCMS.Instance.HideBanner();
            PreloadScript.nextScene = "MainScene";
            Application.LoadLevel("PreloadScene");
        } else if(actionName == "takeScreenshot") {
            GameScript.Instance.TakeScreenshot();
        } else if(actionName == "setSound") {
            SoundManager.Instance.SetSound(this.gameObject, true);
        } else if(actionName == "resetProgress") {
            GameScript.Instance.SetDefaultGirlValues(GameScript.Instance.currentActionCategory.ToString());
        } else if(actionName == "changeBackground") {
            GameScript.Instance.ChangeBackground();
        } else if(actionName == "startContest") {
            StartCoroutine(GameScript.Instance.StartContest());
        } else if(actionName == "contestWatchVideo") {
            // Reward request 4 is the contest one. Locked items use 3 in ButtonWatchVideo.
            ZenvirixCMS.Instance.ShowVideoReward(4);
        } else if(actionName == "contestNotWatchVideo") {
            GameScript.Instance.ContestWatchVideo(false);
        } else if(actionName == "closeContest") {
            GameScript.Instance.CloseContest();
        } else if(actionName == "crossPromotion") {
            // Opens a pop-up from the menu manager's disabledObjects list. The in-game button uses
            // index 4 and the main-menu button uses index 0.
            GameObject.Find("Canvas").GetComponent<MenuManager>().ShowPopUpMenu(GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[4]);
            SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick1);
        } else if(actionName == "crossPromotionMainMenu") {
            GameObject.Find("Canvas").GetComponent<MenuManager>().ShowPopUpMenu(GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[0]);
            SoundManager.Instance.PlaySound(SoundManager.Instance.buttonClick1);
        }
    }
    #endregion

    #region OnPointerDown (BUTTON)
    /// <summary>
    /// Must run on pointer press, before ButtonStartDrag or OnBeginDrag, or the direction test
    /// compares against a stale position.
    /// </summary>
    public void ButtonBeforeDrag() {
        firstClickMousePos = Input.mousePosition;
    }
    #endregion
    
    #region OnBeginDrag (BUTTON)
    /// <summary>
    /// Lifts the item out of its list and applies it, but only for a vertical drag. A horizontal
    /// drag only sets buttonSelected.
    /// </summary>
    public void ButtonStartDrag() {
        buttonSelected = true;

        // Vertical beats horizontal: a press at (100,200) moved to (110,260) gives 60 > 10, so the
        // item is dragged. Moved to (160,210) it gives 10 < 60, so the list scrolls. The two face
        // cucumbers always drag.
        shouldDragItem = Mathf.Abs(firstClickMousePos.y - Input.mousePosition.y) > Mathf.Abs(firstClickMousePos.x - Input.mousePosition.x) || gameObject.name == "GirlCucumberLeft" || gameObject.name == "GirlCucumberRight";

        // Reparenting with worldPositionStays keeps the item where it is on screen. Zero anchors
        // make anchoredPosition count from the Canvas's bottom-left corner, which matches the
        // pixel remap in ButtonDrag.
        if(shouldDragItem) {
            //Save initial position
            previousPos = transform.GetComponent<RectTransform>().anchoredPosition;
            prevAnchorMin = transform.GetComponent<RectTransform>().anchorMin;
            prevAnchorMax = transform.GetComponent<RectTransform>().anchorMax;

            //Make sure button doesn't get in front of other buttons
            transform.SetParent(GameObject.Find("Canvas").transform, true);

            //Make sure the referent points for stretched parent container are the ones of the canvas
            transform.GetComponent<RectTransform>().anchorMin = Vector2.zero;
            transform.GetComponent<RectTransform>().anchorMax = Vector2.zero;

            //Deactivate cucumbers if needed
            if(categoryIndex != 0 || typeIndex != 1 || colorIndex != 0) {
                if(categoryIndex != 0 || typeIndex != 0 || colorIndex != 3) {
                    if(categoryIndex != 0 || typeIndex != 0 || colorIndex != 1) {
                        if(!gameObject.name.Contains("GirlCucumber")) {
                            // Both face cucumbers are hidden unless the dragged item has
                            // (category, type, color) of (0,1,0), (0,0,3) or (0,0,1), or is one of
                            // the face cucumbers.
                            GameScript.Instance.cucumberLeft.SetActive(false);
                            GameScript.Instance.cucumberRight.SetActive(false);
                        }
                    }
                }
            }

            //Re-draw eyelids if dragging eyeliner or shadows
            if(GameScript.Instance.currentActionCategory == 0) {
                // The eyelid sprite is picked by the selected girl's index, e.g.
                // "Textures/GirlBase/2/3" for girl 3. ButtonEndDrag(true) swaps it back to the
                // empty sprite.
                GameScript.Instance.girlHolder.transform.Find("AnimationHolder/GirlEyelids").GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/GirlBase/2/" + GameScript.Instance.currentSelectedGirl);

                //Deactivate tutorial drag
                if(GameScript.Instance.tutorialDrag.activeSelf) {
                    GameScript.Instance.tutorialDrag.SetActive(false);
                    // The first item drag in category 0 closes the drag tutorial and saves that it
                    // was seen.
                    PlayerPrefs.SetInt("TutorialDragWatched", 1);
                    PlayerPrefs.Save();
                }
            }

            // Runs the button's action, which for item buttons also sets GameScript's current
            // type, model and color.
            ButtonClick();
        }
    }
    #endregion

    #region OnDrag (BUTTON)
    /// <summary>
    /// Remaps screen pixels to canvas units, e.g. a 1080-wide canvas on a 540-pixel screen puts a
    /// pointer at x=200 at x=400. The zero anchors set at drag start make this position relative to
    /// the Canvas corner.
    /// </summary>
    public void ButtonDrag() {
        if(shouldDragItem) {
            // Calculate canvas ratio pixel re-map
            float anchoredX, anchoredY;
            if(gameObject.name.Contains("Pimples-Remove")) {
                // Items whose name contains "Pimples-Remove" sit 100 canvas units left of and
                // above the pointer.
                anchoredX = GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.x / Screen.width * Input.mousePosition.x - (100);
                anchoredY = GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.y / Screen.height * Input.mousePosition.y + (100);
            } else {
                anchoredX = GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.x / Screen.width * Input.mousePosition.x;
                anchoredY = GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.y / Screen.height * Input.mousePosition.y;
            }

			//Move the button
			transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(anchoredX, anchoredY);
        }
    }
    #endregion

    #region OnEndDrag (BUTTON)
    /// <summary>
    /// With backToPrevPos true the item returns to its layout slot. With false it stays near the
    /// drop point. Either way, a drawing in progress is baked into the girl part's sprite and one
    /// click is counted for the current category.
    /// </summary>
    public void ButtonEndDrag(bool backToPrevPos) {
        Debug.Log("BUTTON END DRAG!");
        buttonSelected = false;

        // Nothing happens for a drag that was forwarded as a scroll, apart from clearing
        // buttonSelected.
        if(shouldDragItem) {
            //Move object back to her original parent
            transform.SetParent(parent, true);

            //Retrieve her referent points
			transform.GetComponent<RectTransform>().anchorMin = prevAnchorMin;
			transform.GetComponent<RectTransform>().anchorMax = prevAnchorMax;

            //Deactivate drawer
            if(GameScript.Instance.currentDrawingGirlPart != null) {
                //Retrieve the image with texture
                GameScript.Instance.girlDraw.GetComponent<Renderer>().material.SetTexture("_MaskTex", GameScript.Instance.CombineTextures(GameScript.Instance.girlDraw, true));
                // CombineTextures merges the paint layer into _MaskTex. That texture is read back
                // as a Texture2D to build the sprite below.
                Texture2D drawnTexture = GameScript.Instance.girlDraw.GetComponent<Renderer>().material.GetTexture("_MaskTex") as Texture2D;

                //Apply the texture to the prefab button (which look like the white base)
                GameScript.Instance.currentDrawingGirlPart.GetComponent<Image>().sprite = Sprite.Create(drawnTexture, new Rect(0, 0, drawnTexture.width, drawnTexture.height), new Vector2(0.5f, 0.5f));
                GameScript.Instance.currentDrawingGirlPart.GetComponent<Image>().enabled = true;

                //Reset the line drawing values
                GameScript.Instance.girlDraw.GetComponent<MobilePaint>().pixelUVOld = new Vector2();
                GameScript.Instance.girlDraw.GetComponent<MobilePaint>().pixelUV = new Vector2();
                // The per-finger UV arrays are indexed by the current touch's fingerId. Clearing
                // them with the single UV pair means the next stroke does not join the last one.
                GameScript.Instance.girlDraw.GetComponent<MobilePaint>().pixelUVOlds[GameScript.Instance.girlDraw.GetComponent<MobilePaint>().touch.fingerId] = new Vector2();
                GameScript.Instance.girlDraw.GetComponent<MobilePaint>().pixelUVs[GameScript.Instance.girlDraw.GetComponent<MobilePaint>().touch.fingerId] = new Vector2();
                // Hides the paint surface once its result has been copied to the sprite.
                GameScript.Instance.girlDraw.SetActive(false);
            }

            //Move object back to previous position
            if(backToPrevPos) {
				// Returning to defaultPos, not previousPos, means the item goes to the place
				// recorded in Awake. Face cucumbers are hidden again instead.
				transform.GetComponent<RectTransform>().anchoredPosition = defaultPos;

                if(gameObject.name.Contains("GirlCucumber")) {
                    gameObject.SetActive(false);
                }

                //Remove eyelids redraw
                if(GameScript.Instance.currentActionCategory == 0) {
                    GameScript.Instance.girlHolder.transform.Find("AnimationHolder/GirlEyelids").GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/GirlBase/empty");
                }
            } else {
                // Shifts the item by minus half the canvas size, e.g. (-540,-960) on a 1080x1920
                // canvas.
                transform.GetComponent<RectTransform>().anchoredPosition -= GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta / 2;
            }

            //Add +1 for applied buttons in current category
            GameScript.Instance.currentScreenClicks[GameScript.Instance.currentActionCategory]++;
        }
    }
    #endregion

    #region OnBeginDrag (SCROLLRECT)
    /// <summary>
    /// Runs with ButtonStartDrag on the same gesture and repeats the same direction test. Sound,
    /// particles and scroll forwarding are handled here.
    /// </summary>
    public void OnBeginDrag(PointerEventData pData) {
        buttonSelected = true;

        shouldDragItem = Mathf.Abs(firstClickMousePos.y - Input.mousePosition.y) > Mathf.Abs(firstClickMousePos.x - Input.mousePosition.x) || gameObject.name == "GirlCucumberLeft" || gameObject.name == "GirlCucumberRight";

        string scrollbarName = categoryIndex == 4 ? "GirlSelectorScrollbarScript" : "ActionTypeScrollbarScript";
        if(!shouldDragItem) {
            // A horizontal drag is handed to the list's ScrollRect, so swiping over an item still
            // scrolls the list.
            GameObject.Find(scrollbarName).GetComponent<ScrollControlScript>().scrollRect.GetComponent<ScrollRect>().OnBeginDrag(pData);
            SoundManager.Instance.PlaySound(SoundManager.Instance.swipeScrollbar);
        } else {
            SoundManager.Instance.PlaySound(SoundManager.Instance.pickUpItem);
            // The looping apply sound starts for every dragged item. Some items add a second loop,
            // and both are stopped again at drag end.
            SoundManager.Instance.PlaySoundLooped(SoundManager.Instance.applyOnFace, true);
            if(gameObject.name.Contains("FaceMask-Remove")) {
                SoundManager.Instance.PlaySoundLooped(SoundManager.Instance.runningShower, true);
            } else if(gameObject.name.Contains("Pimples-Steam")) {
                SoundManager.Instance.PlaySoundLooped(SoundManager.Instance.steamFace, true);
            } else if(gameObject.name.Contains("Powder")) {
                //Deactivate scrollbar
                GameObject.Find("ActionModelScrollbarScript").GetComponent<ScrollControlScript>().mainHolder.SetActive(false);
                // Dragging powder closes the model and color lists.
                GameObject.Find("ActionColorScrollbarScript").GetComponent<ScrollControlScript>().mainHolder.SetActive(false);
            }

            //Activate particle effects
            if(gameObject.transform.childCount > 0) {
                // Assumes the first child, if any, carries a ParticleSystem. It plays during the
                // drag and is stopped at drag end.
                gameObject.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
            }
        }
    }
    #endregion

    #region OnDrag (SCROLLRECT)
    /// <summary>
    /// Only scroll drags are forwarded. Item movement is done by ButtonDrag.
    /// </summary>
    public void OnDrag(PointerEventData pData) {
        string scrollbarName;
        if(categoryIndex == 4) {
            scrollbarName = "GirlSelectorScrollbarScript";
        } else {
            scrollbarName = "ActionTypeScrollbarScript";
        }

        // The list is looked up by name on every drag frame.
        if(!shouldDragItem) {
            GameObject.Find(scrollbarName).GetComponent<ScrollControlScript>().scrollRect.GetComponent<ScrollRect>().OnDrag(pData);
        }
    }
    #endregion
    
    #region OnEndDrag (SCROLLRECT)
    /// <summary>
    /// Finishes the scroll, or runs the item's drop effects: cucumbers, sounds, tutorial, particles
    /// and XP. ButtonEndDrag separately restores the item's parent and position.
    /// </summary>
    public void OnEndDrag(PointerEventData pData) {
        buttonSelected = false;

        string scrollbarName;
        if(categoryIndex == 4) {
            scrollbarName = "GirlSelectorScrollbarScript";
        } else {
            scrollbarName = "ActionTypeScrollbarScript";
        }

        // Hands a horizontal drag's end to the ScrollRect so it can finish its scroll.
        if(!shouldDragItem) {
            GameObject.Find(scrollbarName).GetComponent<ScrollControlScript>().scrollRect.GetComponent<ScrollRect>().OnEndDrag(pData);
        } else {
            // Dropping a "Cucumber" item shows the left face cucumber first, then the right. When
            // both are already shown, it does nothing.
            string actionTypeName = gameObject.name.Split('-')[0];
            if(actionTypeName == "Cucumber") {
                if(!GameScript.Instance.cucumberLeft.activeSelf) {
                    GameScript.Instance.cucumberLeft.SetActive(true);
                } else if(!GameScript.Instance.cucumberRight.activeSelf) {
                    GameScript.Instance.cucumberRight.SetActive(true);
                }
            }
            if(gameObject.name.Contains("GirlCucumber")) {
                gameObject.GetComponent<RectTransform>().transform.position += new Vector3(0, 0, 16);
            }
            
            SoundManager.Instance.PlaySound(SoundManager.Instance.pickUpItem);

            //stop all sounds regarding dragging items
            SoundManager.Instance.PlaySoundLooped(SoundManager.Instance.applyOnFace, false);
            if(gameObject.name.Contains("FaceMask-Remove")) {
                SoundManager.Instance.PlaySoundLooped(SoundManager.Instance.runningShower, false);
            } else if(gameObject.name.Contains("Pimples-Steam")) {
                SoundManager.Instance.PlaySoundLooped(SoundManager.Instance.steamFace, false);
            } else if(gameObject.name.Contains("Pimples-Remove")) {
                SoundManager.Instance.PlaySound(SoundManager.Instance.removePimples);
            } else if(gameObject.name.Contains("GreenCreme")) {
                SoundManager.Instance.PlaySound(SoundManager.Instance.applyFacialMask);
            } else if(gameObject.name.Contains("MoisturisingCreme")) {
                SoundManager.Instance.PlaySound(SoundManager.Instance.applyLastFacialCareItem);

                if(!PlayerPrefs.HasKey("TutorialNextScreenWatched") && !GameScript.Instance.tutorialNextScreen.activeSelf) {
                    StartCoroutine(GameScript.Instance.TutorialNextScreen(0));
                }
            }

            //animate particle effects
            if(gameObject.transform.childCount > 0) {
                gameObject.transform.GetChild(0).GetComponent<ParticleSystem>().Stop();
            }
            
            //add XP
            try {
                GameScript.Instance.AddXP();
            } catch(Exception) {
                Debug.Log("ADD XP BROKE AGAIN!");
            }
        }
    }
    #endregion

    #region ON_SCROLL (SCROLLRECT)
    /// <summary>
    /// Left empty, so a scroll-wheel event over this button leaves the item and the list unchanged.
    /// </summary>
    public void OnScroll(PointerEventData pData) {
        
    }
    #endregion

    #region WATCH_VIDEO_UNLOCK_ITEM
    /// <summary>
    /// Stores which item the reward video unlocks as "category-type-model", e.g. "2-0-3", then
    /// requests reward video 3.
    /// </summary>
    public void ButtonWatchVideo() {
        GameScript.Instance.currentWatchVideoItem = categoryIndex + "-" + typeIndex + "-" + modelIndex;
        ZenvirixCMS.Instance.ShowVideoReward(3);
    }
    #endregion
}
