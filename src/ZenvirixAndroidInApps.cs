/*
 * Keeps the game's in-app purchase state and links it to the Android activity. '#'-separated
 * strings arrive in OnInAppLoad, PriceForAllInApps and InAppBought, and drive unlocks, ad hiding
 * and price labels through GameScript, ZenvirixCMS, ZenvirixBanner and the Canvas MenuManager.
 * OnInAppLoad sets canBuyInApp, which gates BuyInApp and picks the branch ReturnInAppPrices takes.
 * PriceForAllInApps fills the shared inAppInfo array that ReturnInAppPrices and InAppBought later
 * walk, so it has to arrive before either of them. Ownership is saved in PlayerPrefs as fixed
 * integers that must match exactly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZenvirixAndroidInApps : MonoBehaviour
{
    /// <summary>
    /// Cached singleton, assigned in Awake or found lazily by the Instance getter.
    /// </summary>
    private static ZenvirixAndroidInApps instance;
    /// <summary>
    /// False until OnInAppLoad receives status "1"; while false, BuyInApp shows the error popup and
    /// ReturnInAppPrices falls back to PlayerPrefs.
    /// </summary>
    public static bool canBuyInApp;
    /// <summary>
    /// After PriceForAllInApps, each entry has the form "id#price#bought". InAppBought rewrites the
    /// third field of the matching entry to "true", so a later ReturnInAppPrices pass treats that
    /// product as owned.
    /// </summary>
    public static string[] inAppInfo;
    /// <summary>
    /// Flags for the three category packs, matching the switch cases: 0 is hair salon, 1 is
    /// wardrobe, 2 is accessories. When all three are true, store entry 2 is also marked as bought.
    /// </summary>
    private bool[] categoriesBought;
    /// <summary>
    /// Only ever set to true in this class: from PlayerPrefs in Awake, or from remove_ads purchase
    /// and price messages. A "not bought" price entry resets the pref but leaves this flag
    /// unchanged.
    /// </summary>
    public static bool removeAdsOwned;
    /// <summary>
    /// Returns the cached instance or the first one found in the loaded scenes; if none exists, it
    /// returns null.
    /// </summary>
    public static ZenvirixAndroidInApps Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType(typeof(ZenvirixAndroidInApps)) as ZenvirixAndroidInApps;
            return instance;
        }
    }
    /// <summary>
    /// Registers this object as the instance, gives its GameObject a fixed name and keeps it alive
    /// across scene loads, so purchase state survives scene changes.
    /// </summary>
    void Awake()
    {
        instance = this;
        transform.name = "ZenvirixAndroidInApps";
        DontDestroyOnLoad(gameObject);
        // Every category starts unowned; ReturnInAppPrices or InAppBought set the flags later in
        // the session.
        categoriesBought = new bool[3];
        for (int i = 0; i < categoriesBought.Length; i++)
        {
            categoriesBought[i] = false;
        }

        // Restores remove-ads ownership before any store message arrives. Only the exact stored
        // value 5641 counts; a missing key or any other value leaves the flag false.
        if (PlayerPrefs.HasKey("RemoveAdsBought"))
        {
            if (PlayerPrefs.GetInt("RemoveAdsBought") == 5641)
            {
                removeAdsOwned = true;
            }
        }
    }

    /// <summary>
    /// Expects "status#message". A status of "1" enables purchases and anything else disables them.
    /// The input must contain at least one '#', otherwise indexing temp[1] throws.
    /// </summary>
    void OnInAppLoad(string fullsg)
    {
        string[] temp = fullsg.Split('#');
        string status = temp[0];
        string message = temp[1];
        if (status.Equals("1"))
            canBuyInApp = true;
        else
            canBuyInApp = false;
        Debug.Log("CanBuyInApp " + canBuyInApp);
    }
    /// <summary>
    /// Expects "productId#status". Status "0" is success; for example "unlock_wardrobe#0" unlocks
    /// category 1 and marks store entry 1. A status of "-1" shows the no-internet popup, and any
    /// other status shows the generic failure popup.
    /// </summary>
    public void InAppBought(string message) // Se poziva nakon BuyInApp-a u Javi
    {
        string[] tmp = message.Split('#');
        string inAppType = tmp[0];
        string inAppStatus = tmp[1];
        if (inAppStatus == "0")
        {
            switch (inAppType)
            {
                #region

                // A successful remove-ads purchase saves the pref and marks store entry 5. It then
                // turns ads off and hides both banners, and moves the menu, screen and level
                // holders to y = -100 while keeping their x. It also hides the ad holders and
                // finally tells the Android activity through RemoveAds.
                case "remove_ads":
                    PlayerPrefs.SetInt("RemoveAdsBought", 5641);
                    PlayerPrefs.Save();
                    // This check runs right after the save and only logs; it has no effect on
                    // state.
                    if (PlayerPrefs.HasKey("RemoveAdsBought"))
                        Debug.Log("RemoveAds " + PlayerPrefs.GetInt("RemoveAdsBought"));
                    else
                        Debug.Log("RemoveAds nije kupljen");
                    GameScript.Instance.StorePopUpInAppBought(5);
                    GameScript.Instance.shouldShowAds = false;
                    ZenvirixCMS.Instance.HideBanner();
                    GameObject.Find("ZenvirixBanner").GetComponent<ZenvirixBanner>().HideZenvirixBanner();
                    GameScript.Instance.menuTopPosition = -100f;
                    GameScript.Instance.menuHolder.GetComponent<RectTransform>().anchoredPosition = new Vector2(GameScript.Instance.menuHolder.GetComponent<RectTransform>().anchoredPosition.x, GameScript.Instance.menuTopPosition);
                    GameScript.Instance.screenHolder.GetComponent<RectTransform>().anchoredPosition = new Vector2(GameScript.Instance.screenHolder.GetComponent<RectTransform>().anchoredPosition.x, GameScript.Instance.menuTopPosition);
                    GameScript.Instance.levelHolder.GetComponent<RectTransform>().anchoredPosition = new Vector2(GameScript.Instance.levelHolder.GetComponent<RectTransform>().anchoredPosition.x, GameScript.Instance.menuTopPosition);
                    removeAdsOwned = true;
                    GameScript.Instance.contestAdHolder.SetActive(false);
                    GameScript.Instance.choseGirlAdHolder.SetActive(false);
                    
                    // The native-ads handler exists only in GameScene. It is reached as the first
                    // child of the first child of the action scroll rect, and it is notified only
                    // when that scroll rect is active in the hierarchy.
                    if (Application.loadedLevelName == "GameScene")
                    {
                        GameObject actionHolder =  GameObject.Find("Canvas/ScriptsHolder/ActionTypeScrollbarScript").GetComponent<ScrollControlScript>().scrollRect;
                        if(actionHolder != null)
                        {
                            if(actionHolder.activeInHierarchy)
                                actionHolder.transform.GetChild(0).GetChild(0).gameObject.GetComponent<NativeAdsScrollHandler>().OnRemoveAdsOwned();
                        }
                    } 
                    RemoveAds();
                    break;
                // Double experience sets expModifier to 2 right away and saves the pref that the
                // offline branch of ReturnInAppPrices checks.
                case "double_experience":
                    GameScript.Instance.StorePopUpInAppBought(4);
                    GameScript.Instance.expModifier = 2;
                    PlayerPrefs.SetInt("DoubleExpBought", 1354);
                    PlayerPrefs.Save();
                    break;
                // Special collection unlocks category 4 and saves its pref, but does not call
                // StorePopUpInAppBought.
                case "special_collection":
                    GameScript.Instance.UnlockAllItemsInCategory(4);
                    PlayerPrefs.SetInt("SpecialItems", 9865);
                    PlayerPrefs.Save();
                    break;
                // Each category pack marks only its own flag and store entry. Once the three flags
                // are all true, entry 2 (the all-items row) is marked too, so buying the three
                // packs one by one has the same store effect as buying everything.
                case "unlock_accessories":
                    GameScript.Instance.StorePopUpInAppBought(3);
                    GameScript.Instance.UnlockAllItemsInCategory(2);
                    categoriesBought[2] = true;
                    if (categoriesBought[0] && categoriesBought[1] && categoriesBought[2])
                        GameScript.Instance.StorePopUpInAppBought(2);
                    break;
                // Unlocking everything marks store entries 2, 0, 1 and 3 and unlocks category 3.
                // The categoriesBought flags are not set here.
                case "unlock_all_items":
                    GameScript.Instance.StorePopUpInAppBought(2);
                    GameScript.Instance.StorePopUpInAppBought(0);
                    GameScript.Instance.StorePopUpInAppBought(1);
                    GameScript.Instance.StorePopUpInAppBought(3);
                    GameScript.Instance.UnlockAllItemsInCategory(3);
                    break;
                case "unlock_hair_salon":
                    GameScript.Instance.StorePopUpInAppBought(0);
                    GameScript.Instance.UnlockAllItemsInCategory(0);
                    categoriesBought[0] = true;
                    if (categoriesBought[0] && categoriesBought[1] && categoriesBought[2])
                        GameScript.Instance.StorePopUpInAppBought(2);
                    break;
                case "unlock_wardrobe":
                    GameScript.Instance.StorePopUpInAppBought(1);
                    GameScript.Instance.UnlockAllItemsInCategory(1);
                    categoriesBought[1] = true;
                    if (categoriesBought[0] && categoriesBought[1] && categoriesBought[2])
                        GameScript.Instance.StorePopUpInAppBought(2);
                    break;
                default:
                    break;
                    #endregion region
            }
            // Runs after every successful status, including product ids that fall to the default
            // case. The event is logged, then the matching inAppInfo entry gets "true" in its
            // third field; for example "unlock_wardrobe#0.99#false" becomes
            // "unlock_wardrobe#0.99#true". The second field is copied back unchanged.
            ZenvirixCMS.Instance.LogFlurryEvent("InAppBought", "InAppType", inAppType);
            for (int i = 0; i < inAppInfo.Length; i++)
            {
                string[] item = inAppInfo[i].Split('#');
                string id = "" + item[0];
                string name = "" + item[1];
                string buy = "" + item[2];
                if (id == inAppType)
                {
                    buy = "true";
                    inAppInfo[i] = id + "#" + name + "#" + buy;
                }
            }
        }
        else
        {
            // Only "-1" gets its own message; every other non-zero status shares the generic one.
            switch (inAppStatus)
            {
                case "-1":
                    CantBuyPopUp("No internet connection. Please connect to the internet and try again.");
                    break;
                default:
                    CantBuyPopUp("Could not buy this item. Please try again later.");
                    break;
            }
        }
    }

    /// <summary>
    /// Takes '!'-separated entries, each "id#price#bought", stores them as inAppInfo and applies
    /// only remove_ads ownership at once; the other products wait for ReturnInAppPrices. Each entry
    /// needs at least two '#' characters, or item[2] throws.
    /// </summary>
    void PriceForAllInApps(string fullmsg)
    {
        inAppInfo = fullmsg.Split('!');
        for (int i = 0; i < inAppInfo.Length; i++)
        {
            string[] item = inAppInfo[i].Split('#');
            string id = "" + item[0];
            string price = "" + item[1];
            string bought = "" + item[2];
            switch (id)
            {
                case "remove_ads":
                    if (bought.Equals("true"))
                    {
                        removeAdsOwned = true;
                        PlayerPrefs.SetInt("RemoveAdsBought", 5641);
                        PlayerPrefs.Save();
                        // GameScript calls are skipped when no GameScript instance exists.
                        // ReturnInAppPrices, by contrast, calls it without a check.
                        if (GameScript.Instance != null)
                        {
                            GameScript.Instance.shouldShowAds = false;
                            GameScript.Instance.StorePopUpInAppBought(5);
                        }
                        if (GameObject.Find("ZenvirixBanner").GetComponent<ZenvirixBanner>() != null)
                        {
                            GameObject.Find("ZenvirixBanner").GetComponent<ZenvirixBanner>().HideZenvirixBanner();
                        }                      
                        ZenvirixCMS.Instance.HideBanner();
                        RemoveAds();

                    }
                    break;
            }
        }
    }
    /// <summary>
    /// Coroutine, so it must be started with StartCoroutine. It waits half a second, then applies
    /// the stored price list through the singleton.
    /// </summary>
    public IEnumerator RefreshInAppPrices()
    {
        yield return new WaitForSeconds(0.5f);
        Instance.ReturnInAppPrices();
    }

    /// <summary>
    /// Has two modes. If purchases are available, it walks inAppInfo, writes each price into its
    /// row of the store popup (disabledObjects[2]) and grants or revokes each product from its
    /// bought field, rewriting the matching prefs so the store list wins. Otherwise it rebuilds the
    /// same state from PlayerPrefs alone. The store rows by child index are: 0 hair salon, 1
    /// wardrobe, 2 all items, 3 accessories, 4 double experience.
    /// </summary>
    public void ReturnInAppPrices()  // menadzuje se gornjom funkcijom PriceForAllInApps, koja parsira sve info, a samom ReturnInAppPrices funkcijom
    {
        if (canBuyInApp == true)
        {
            for (int i = 0; i < inAppInfo.Length; i++)
            {
                string[] item = inAppInfo[i].Split('#');
                string id = "" + item[0];
                string price = "" + item[1];
                string bought = "" + item[2];
                #region
                switch (id)
                {
                    case "double_experience":
                        // Double experience price goes to store row 4.
                        GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[2].transform.Find("AnimationHolder/Body/ContentHolder/ContentBg/ScrollView/").GetChild(4).Find("Price/PriceInner").GetComponent<Text>().text = price;
                        if (bought.Equals("true"))
                        {
                            GameScript.Instance.expModifier = 2;
                            GameScript.Instance.StorePopUpInAppBought(4);
                            PlayerPrefs.SetInt("DoubleExpBought", 1354);
                            PlayerPrefs.Save();
                        }
                        else
                        {
                            // When the product is not owned, the modifier drops to 1 and the pref
                            // is overwritten with 0, so a later offline start also reads it as not
                            // owned.
                            GameScript.Instance.expModifier = 1;
                            PlayerPrefs.SetInt("DoubleExpBought", 0);
                            PlayerPrefs.Save();
                        }
                        break;
                    case "remove_ads":
                        if (bought.Equals("true"))
                        {
                            removeAdsOwned = true;
                            PlayerPrefs.SetInt("RemoveAdsBought", 5641);
                            PlayerPrefs.Save();
                            GameScript.Instance.shouldShowAds = false;
                            GameScript.Instance.StorePopUpInAppBought(5);
                            GameObject.Find("ZenvirixBanner").GetComponent<ZenvirixBanner>().HideZenvirixBanner();
                            ZenvirixCMS.Instance.HideBanner();
                            RemoveAds();
                        }
                        else
                        {
                            // When remove-ads is not owned, ads are turned on, CMS banner 1 is
                            // shown, the ZenvirixBanner is hidden and the pref is reset to 0.
                            GameScript.Instance.shouldShowAds = true;
                            if (canBuyInApp == true)
                            {
                                ZenvirixCMS.Instance.ShowBanner(1);
                                GameObject.Find("ZenvirixBanner").GetComponent<ZenvirixBanner>().HideZenvirixBanner();
                            }
                            PlayerPrefs.SetInt("RemoveAdsBought", 0);
                            PlayerPrefs.Save();
                        }
                        break;
                    case "unlock_accessories":

                        // Accessories price goes to store row 3; ownership also sets
                        // categoriesBought[2] for the all-three check after the loop.
                        GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[2].transform.Find("AnimationHolder/Body/ContentHolder/ContentBg/ScrollView/").GetChild(3).Find("Price/PriceInner").GetComponent<Text>().text = price;
                        if (bought.Equals("true"))
                        {
                            GameScript.Instance.UnlockAllItemsInCategory(2);
                            GameScript.Instance.StorePopUpInAppBought(3);
                            categoriesBought[2] = true;
                        }
                        else
                        {
                            categoriesBought[2] = false;
                            Debug.Log("In-app sa ID-jem :" + id + ", kosta " + price + " i korisnik ga do sada nije kupio");
                        }

                        break;
                    case "unlock_all_items":

                        // All-items price goes to store row 2; when owned it unlocks category 3
                        // and marks entries 2, 0, 1 and 3, as a fresh purchase does.
                        GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[2].transform.Find("AnimationHolder/Body/ContentHolder/ContentBg/ScrollView/").GetChild(2).Find("Price/PriceInner").GetComponent<Text>().text = price;
                        if (bought.Equals("true"))
                        {
                            GameScript.Instance.UnlockAllItemsInCategory(3);
                            GameScript.Instance.StorePopUpInAppBought(2);
                            GameScript.Instance.StorePopUpInAppBought(0);
                            GameScript.Instance.StorePopUpInAppBought(1);
                            GameScript.Instance.StorePopUpInAppBought(3);
                        }
                        else
                        {
                            Debug.Log("In-app sa ID-jem :" + id + ", kosta " + price + " i korisnik ga do sada nije kupio");
                        }
                        break;
                    case "unlock_hair_salon":

                        // Hair salon price goes to store row 0 and drives categoriesBought[0].
                        GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[2].transform.Find("AnimationHolder/Body/ContentHolder/ContentBg/ScrollView/").GetChild(0).Find("Price/PriceInner").GetComponent<Text>().text = price;
                        if (bought.Equals("true"))
                        {
                            GameScript.Instance.UnlockAllItemsInCategory(0);
                            GameScript.Instance.StorePopUpInAppBought(0);
                            categoriesBought[0] = true;
                        }
                        else
                        {
                            categoriesBought[0] = false;
                            Debug.Log("In-app sa ID-jem :" + id + ", kosta " + price + " i korisnik ga do sada nije kupio");
                        }

                        break;
                    case "unlock_wardrobe":
                        // Wardrobe price goes to store row 1 and drives categoriesBought[1].
                        GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[2].transform.Find("AnimationHolder/Body/ContentHolder/ContentBg/ScrollView/").GetChild(1).Find("Price/PriceInner").GetComponent<Text>().text = price;
                        if (bought.Equals("true"))
                        {
                            GameScript.Instance.UnlockAllItemsInCategory(1);
                            GameScript.Instance.StorePopUpInAppBought(1);
                            categoriesBought[1] = true;
                        }
                        else
                        {
                            categoriesBought[1] = false;
                            Debug.Log("In-app sa ID-jem :" + id + ", kosta " + price + " i korisnik ga do sada nije kupio");
                        }
                        break;
                    case "special_collection":

                        // The special-offer text is written only in GameScene and only for a
                        // non-empty price. Its label sits under disabledObjects[10] at child path
                        // 1/0/3/0/1.
                        if (Application.loadedLevelName == "GameScene")
                        {
                            if (!string.IsNullOrEmpty(price))
                            {
                                GameObject SpecialInAppPopUp = GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[10].transform.GetChild(1).GetChild(0).GetChild(3).GetChild(0).GetChild(1).gameObject;
                                if (SpecialInAppPopUp != null)
                                {
                                    SpecialInAppPopUp.GetComponent<Text>().text = "For only " + price + ", you will get all of these items:";
                                }
                                else
                                    Debug.Log("TARGET IS NULL");
                            }
                        }
                        // When owned, the pref is saved. Then every button under every type of
                        // every actionModelsIcons entry is checked, and those whose itemLockType
                        // contains "special" are unlocked and have their SpecialLocked label
                        // hidden.
                        if (bought.Equals("true"))
                        {
                            PlayerPrefs.SetInt("SpecialItems", 9865);
                            PlayerPrefs.Save();
                            for (int tempIndex1 = 0; tempIndex1 < GameScript.Instance.actionModelsIcons.Length; tempIndex1++)
                            {
                                for (int tempIndex2 = 0; tempIndex2 < GameScript.Instance.actionModelsIcons[tempIndex1].types.Length; tempIndex2++)
                                {
                                    for (int tempIndex3 = 0; tempIndex3 < GameScript.Instance.actionModelsIcons[tempIndex1].types[tempIndex2].transform.childCount; tempIndex3++)
                                    {
                                        if (GameScript.Instance.actionModelsIcons[tempIndex1].types[tempIndex2].transform.GetChild(tempIndex3).GetComponent<ButtonsScript>().itemLockType.Contains("special"))
                                        {
                                            GameScript.Instance.actionModelsIcons[tempIndex1].types[tempIndex2].transform.GetChild(tempIndex3).GetComponent<ButtonsScript>().itemUnlocked = true;
                                            GameScript.Instance.actionModelsIcons[tempIndex1].types[tempIndex2].transform.GetChild(tempIndex3).Find("SpecialLocked").GetComponent<Text>().enabled = false;
                                        }

                                    }
                                }
                            }
                        }
                        else
                        {
                            // When not owned, the pref is reset and each special button's
                            // SpecialLocked label shows the price. itemUnlocked is not changed in
                            // this branch.
                            PlayerPrefs.SetInt("SpecialItems", 0);
                            PlayerPrefs.Save();
                            for (int tempIndex1 = 0; tempIndex1 < GameScript.Instance.actionModelsIcons.Length; tempIndex1++)
                            {
                                for (int tempIndex2 = 0; tempIndex2 < GameScript.Instance.actionModelsIcons[tempIndex1].types.Length; tempIndex2++)
                                {
                                    for (int tempIndex3 = 0; tempIndex3 < GameScript.Instance.actionModelsIcons[tempIndex1].types[tempIndex2].transform.childCount; tempIndex3++)
                                    {
                                        if (GameScript.Instance.actionModelsIcons[tempIndex1].types[tempIndex2].transform.GetChild(tempIndex3).GetComponent<ButtonsScript>().itemLockType.Contains("special"))
                                        {
                                            GameScript.Instance.actionModelsIcons[tempIndex1].types[tempIndex2].transform.GetChild(tempIndex3).Find("SpecialLocked").GetComponent<Text>().text = price;
                                        }
                                    }
                                }
                            }
                        }

                        break;
                        #endregion

                }
            }
            // This check runs after every entry is applied, so the pack order in the list does not
            // matter.
            if (categoriesBought[0] && categoriesBought[1] && categoriesBought[2])
                GameScript.Instance.StorePopUpInAppBought(2);

        }
        else
        {
            // nema info
            if (PlayerPrefs.HasKey("DoubleExpBought"))
            {
                // In the offline branch, double experience counts only if the pref equals 1354; a
                // missing key or any other value gives modifier 1.
                if (PlayerPrefs.GetInt("DoubleExpBought") == 1354)
                    GameScript.Instance.expModifier = 2;
                else
                    GameScript.Instance.expModifier = 1;
            }
            else
                GameScript.Instance.expModifier = 1;


            // Ads default to on and are turned off only when the remove-ads pref equals 5641. The
            // result then decides between hiding the ZenvirixBanner and showing CMS banner 1.
            GameScript.Instance.shouldShowAds = true;
            if (PlayerPrefs.HasKey("RemoveAdsBought"))
            {
                Debug.Log("RemoveAds " + PlayerPrefs.GetInt("RemoveAdsBought"));
                if(PlayerPrefs.GetInt("RemoveAdsBought") == 5641)
                {
                    removeAdsOwned = true;
                    GameScript.Instance.shouldShowAds = false;
                }
                
            }
            else
                Debug.Log("RemoveAds nije kupljen");
            if(GameScript.Instance.shouldShowAds == false)
            {
                GameObject.Find("ZenvirixBanner").GetComponent<ZenvirixBanner>().HideZenvirixBanner();
            }
            else
            {
                ZenvirixCMS.Instance.ShowBanner(1);
            }


            // Special items are rebuilt from the pref in both directions. The value 9865 unlocks
            // them and hides their label, while a missing key or any other value locks them and
            // shows the label.
            for (int tempIndex1 = 0; tempIndex1 < GameScript.Instance.actionModelsIcons.Length; tempIndex1++)
            {
                for (int tempIndex2 = 0; tempIndex2 < GameScript.Instance.actionModelsIcons[tempIndex1].types.Length; tempIndex2++)
                {
                    for (int tempIndex3 = 0; tempIndex3 < GameScript.Instance.actionModelsIcons[tempIndex1].types[tempIndex2].transform.childCount; tempIndex3++)
                    {
                        if (GameScript.Instance.actionModelsIcons[tempIndex1].types[tempIndex2].transform.GetChild(tempIndex3).GetComponent<ButtonsScript>().itemLockType.Contains("special"))
                        {
                            if (PlayerPrefs.HasKey("SpecialItems"))
                            {
                                if (PlayerPrefs.GetInt("SpecialItems") == 9865)
                                {
                                    GameScript.Instance.actionModelsIcons[tempIndex1].types[tempIndex2].transform.GetChild(tempIndex3).GetComponent<ButtonsScript>().itemUnlocked = true;
                                    GameScript.Instance.actionModelsIcons[tempIndex1].types[tempIndex2].transform.GetChild(tempIndex3).Find("SpecialLocked").GetComponent<Text>().enabled = false;
                                }
                                else
                                {
                                    GameScript.Instance.actionModelsIcons[tempIndex1].types[tempIndex2].transform.GetChild(tempIndex3).GetComponent<ButtonsScript>().itemUnlocked = false;
                                    GameScript.Instance.actionModelsIcons[tempIndex1].types[tempIndex2].transform.GetChild(tempIndex3).Find("SpecialLocked").GetComponent<Text>().enabled = true;
                                }
                            }
                            else
                            {
                                GameScript.Instance.actionModelsIcons[tempIndex1].types[tempIndex2].transform.GetChild(tempIndex3).GetComponent<ButtonsScript>().itemUnlocked = false;
                                GameScript.Instance.actionModelsIcons[tempIndex1].types[tempIndex2].transform.GetChild(tempIndex3).Find("SpecialLocked").GetComponent<Text>().enabled = true;
                            }

                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Writes the message into the header of the popup at disabledObjects[9] and then opens that
    /// popup through MenuManager.
    /// </summary>
    public void CantBuyPopUp(string message)
    {
        GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[9].transform.Find("AnimationHolder/Body/ContentHolder/TextBG/TextHeader").GetComponent<Text>().text = message;
        GameObject.Find("Canvas").GetComponent<MenuManager>().ShowPopUpMenu(GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[9]);
    }
    /// <summary>
    /// When purchases are available, it calls the BuyInApp method on the current Android activity,
    /// got from UnityPlayer.currentActivity, passing the product id. The using blocks release the
    /// Java references afterwards. A failed call is only logged and shows no popup; when purchases
    /// are unavailable, the failure popup is shown instead.
    /// </summary>
    public void BuyInApp(string ID)
    {
        if (canBuyInApp == true)
        {
            try
            {
                using (AndroidJavaClass jnc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject jo = jnc.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        jo.Call("BuyInApp", ID.ToString());
                    }
                }
            }
            catch
            {
                // ispisi da nemogu da komuniciram sa Java-om
                Debug.Log("Error Contacting Android - BuyInApp!");
            }
        }
        else
        {
            CantBuyPopUp("Could not buy this item. Please try again later.");
            Debug.Log("Can't buy in-app!");
        }
    }
    /// <summary>
    /// Calls RemoveAds with no arguments on the current Android activity. Every path in this class
    /// that sets remove-ads ownership ends by calling it. A failed call is caught and only logged.
    /// </summary>
    public void RemoveAds()
    {
        try
        {
            using (AndroidJavaClass jnc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jnc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("RemoveAds");
                }
            }
        }
        catch
        {
            // ispisi da nemogu da komuniciram sa Java-om
            Debug.Log("Error Contacting Android - RemoveAds!");
        }
    }
}
