/*
 * Schedules and re-arms the reminder through methods on the Android activity, which is reached as
 * UnityPlayer's currentActivity. ClickedNotification asks the activity whether the reminder was
 * tapped and then runs InitializeNotifications on the kept instance. InitializeNotifications
 * cancels any pending reminder and sends a new one. Both the cancel and the send are skipped while
 * PlayerPrefs holds "NoItems" under PendingUnlockItem.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class NotifficationsManager : MonoBehaviour {


    private static NotifficationsManager instance;

    // Use this for initialization
    void Awake () {
        // The object survives scene loads, so the static instance stays usable by the static
        // methods below.
        DontDestroyOnLoad(gameObject);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        instance = FindObjectOfType(typeof(NotifficationsManager)) as NotifficationsManager;

    }

    private static int timeToUnlock = 86400;

    public static void ClickedNotification()
    {

        bool clicked = false;
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")){
            using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity")){
                clicked = obj_Activity.Call<bool>("IsNotificationClicked",new object[] { string.Empty });
            }
        }
        // A static method cannot start a coroutine on its own, so it borrows the instance; Awake
        // must have run first.
        instance.StartCoroutine(InitializeNotifications(clicked));
    }

    public static IEnumerator InitializeNotifications(bool unlockItem)
    {
        yield return new WaitForSeconds(0.5f);
        // Only the first run records LastTime. Later runs cancel first, so the fixed id never
        // holds an old pending reminder alongside the new one.
        if (!PlayerPrefs.HasKey("LastTime"))
        {
            PlayerPrefs.SetString("LastTime", DateTime.Now.ToString());
            SetNottifications(unlockItem);
        }
        else
        {
            CancelNotiffications();
            SetNottifications(unlockItem);
        }
    }

	public static void SetNottifications(bool unlockItem)
	{
        Debug.Log("Alarm" + unlockItem);
        // The same delay value goes to GameScript here and, as a string, to the activity below.
        GameScript.Instance.SetNotificationItemUnlock(timeToUnlock, unlockItem);

        // This check comes after the GameScript call, so whatever that call leaves in PlayerPrefs
        // decides whether a reminder is sent.
        if (PlayerPrefs.GetString("PendingUnlockItem") != "NoItems")
        {
            using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    // The id 55443310 matches the one in CancelNotiffications, so a cancel targets
                    // this reminder.
                    obj_Activity.Call("SendNotification", timeToUnlock.ToString(), "You have a new item waiting for you!", 55443310);
                }
            }
        }
	}


    public static void CancelNotiffications()
    {
        if (PlayerPrefs.GetString("PendingUnlockItem") != "NoItems")
        {
            using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    obj_Activity.Call("CancelNotification", 55443310);
                }
            }
        }
    }
}
