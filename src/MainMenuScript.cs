/*
 * Turns the Escape key, which is also the Android back button, into a staged exit. Each press
 * closes the last open pop-up panel listed by the Canvas's MenuManager. With no panel open, the
 * first press offers an exit advert and a later press quits. The shownExitInterstitial flag links
 * these steps: once it is set, closing PopUpInterstitial also quits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuScript : MonoBehaviour
{
    /// <summary>
    /// Once true, it stays true, because nothing sets it back to false.
    /// </summary>
    bool shownExitInterstitial = false;

    #region START,AWAKE METHODS

    /// <summary>USE THIS FOR INITIALIZATION</summary>
    void Start()
    {
        SoundManager.Instance.PlaySound(SoundManager.Instance.homeScreenArrival);
        SoundManager.Instance.SetSound(transform.Find("SoundButton").gameObject, false);
    }
    #endregion

    #region UPDATE METHODS
    /// <summary>
    /// Update is called once per frame.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            BackButton();
        }
    }
    #endregion

    #region CUSTOM METHODS

    //Handles the back button. We just want the back button to be a exit button.
    private void BackButton()
    {
        //if there is a menu/menus open that are disabled, close those.
        bool atLeastOnePanelOpened = false;
        // Walks disabledObjects from the last index down and stops at the first active panel, so
        // each press closes one panel; with indices 1 and 3 active, only 3 closes.
        for (int panelIndex = GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects.Length - 1; panelIndex >= 0; panelIndex--)
        {
            if (GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[panelIndex].activeSelf)
            {
                GameObject.Find("Canvas").GetComponent<MenuManager>().ClosePopUpMenu(GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[panelIndex]);
                atLeastOnePanelOpened = true;
                // Closing the interstitial counts as the exit step only after the advert was
                // offered.
                if (GameObject.Find("Canvas").GetComponent<MenuManager>().disabledObjects[panelIndex].name == "PopUpInterstitial")
                {
                    if (shownExitInterstitial)
                    {
                        StartCoroutine(CloseInterstitialCoroutine());
                    }
                }
                break;
            }
        }
        //no panel was open, so show the exit interstitial or quit
        if (!atLeastOnePanelOpened)
        {
            // The first press with nothing open offers the advert, and the next one quits.
            if (!shownExitInterstitial)
            {
                if (!ZenvirixAndroidInApps.removeAdsOwned)
                {
                    StartCoroutine(ExitInterstitialRoutine());
                } else
                {
                    // With ads removed, no advert is shown, but quitting still needs a second
                    // press.
                    shownExitInterstitial = true;
                }
            } else
            {
                Application.Quit();
            }
        }
    }

    public void CloseInterstitial()
    {
        if(!shownExitInterstitial)
        {
            // Before the advert was offered this only hides the panel; afterwards it quits.
            GameObject.Find("Canvas").GetComponent<MenuManager>().ClosePopUpMenu(GameObject.Find("PopUpInterstitial"));
        } else
        {
            StartCoroutine(CloseInterstitialCoroutine());
        }
    }
    IEnumerator CloseInterstitialCoroutine()
    {
        GameObject.Find("Canvas").GetComponent<MenuManager>().ClosePopUpMenu(GameObject.Find("PopUpInterstitial"));
        // Quitting waits one second after the close is requested.
        yield return new WaitForSeconds(1);
        Application.Quit();
    }
    IEnumerator ExitInterstitialRoutine()
    {
        // Clears the flag first, so a true left over from an earlier check is not read.
        ZenvirixCMS.interstitialReady = false;
        ZenvirixCMS.Instance.IsInterstitialAvailable(6);
        // The flag is read one frame later; if it is still false then, the MenuManager's own exit
        // panel is shown.
        yield return new WaitForEndOfFrame();
        if (ZenvirixCMS.interstitialReady)
        {
            ZenvirixCMS.Instance.ShowInterstitial(6);
            shownExitInterstitial = true;
        }
        else
        {
            //there is no interstitial available so just show the exit ads
            GameObject.Find("Canvas").GetComponent<MenuManager>().ShowExitInterstitial();
            shownExitInterstitial = true;
        }
    }
    #endregion
}
