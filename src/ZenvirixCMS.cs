/*
 * Connects the game's C# side to its Android activity for banners, interstitials, rewarded videos,
 * stickee ads, permissions, server values and analytics. Each outgoing call fetches the current
 * UnityPlayer activity, invokes a named Java method with string arguments and turns any failure
 * into a log line. Incoming string messages, with fields joined by '#', arrive at handler methods
 * that split them, update static flags such as bannerVisible, interstitialReady and the permission
 * results, or start follow-up calls such as showing a banner or stickee ad. The object survives
 * scene loads and the flags are static, so other scripts can read this state at any time.
 */
using UnityEngine;
using System;

public enum Colors { aqua, black, blue, brown, cyan, darkblue, fuchsia, green, grey, lightblue, lime, magenta, maroon, navy, olive, purple, red, silver, teal, white, yellow }

public class ZenvirixCMS : MonoBehaviour {
	/// <summary>
	/// Set as strings by SetOptionIDByButton and SetFieldIDByButton and sent by
	/// GetValueFromServerByButton; both stay null until their setter has run.
	/// </summary>
	private string optionID;
	private string fieldID;
	/// <summary>
	/// Cache behind Instance, filled on first access.
	/// </summary>
	private static ZenvirixCMS instance;
	public static bool canPlay = true;
	public static string applicationID = "com.Dressup.HairAndMakeup.Spa.Salon.Girls.Game";
	public static bool CMSinitialized = false;
	
	// Banners
	public static bool bannerReady;
	public static bool bannerVisible    = false; // If banner is displayed or not
	public static bool startInterstitialShown = false; // Temp varible which is a flag to prevent banners from showing over interstitials that are triggered by cold start of the app
	public static bool interstitialReady = false;    // If interstitial ad is ready for showing
	public static float bannerHeight;    // Actual height of the banner in pixels
	/// <summary>
	/// Real time of the last OnBannerShown call. It starts at 0, so until a banner has been shown
	/// OnBannerAvailability measures its five-second gap from startup.
	/// </summary>
	float lastBannerTime;
	
	// Apps permission checks
	public static bool permissionCheck = false; // Only 1 permission check active at one time, if true = dialog for checking the permission is open.
	public static bool cameraGranted = false;
	public static bool storageGranted = false;

	// Remove ads
	public static bool canShowInterstitial;

    // Start interstitial
    public static bool startInterstitialVisible = false;

	/// <summary>
	/// Looks the object up in the loaded scenes only while the cache is null, and returns null when
	/// no ZenvirixCMS exists.
	/// </summary>
	public static ZenvirixCMS Instance {
	    get {
	        if (instance == null) {
	            instance = FindObjectOfType(typeof(ZenvirixCMS)) as ZenvirixCMS;
			}
	      	return instance;
	   	}
	}
	
    void Awake() {
        // Gives the object a fixed name equal to the class name, so lookups by name find it
        // however it was named in the scene.
        this.gameObject.name = this.GetType().Name;
        // Keeps the object, and the callbacks that reach it, alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
    }

    void Start() {
    }

	/// <summary>
	/// Together with OnStartInterstitialClosed, this keeps startInterstitialVisible true only
	/// between the show and close notifications.
	/// </summary>
	public void OnStartInterstitialShown() {
		startInterstitialVisible = true;
	}

	public void OnStartInterstitialClosed() {
		startInterstitialVisible = false;
	}

    /// <summary>
    /// Expects "STATUS#PERMISSION": "GRANTED#CAMERA" sets cameraGranted, and "DENIED#STORAGE"
    /// clears storageGranted. Other statuses or permission names change only permissionCheck. All
    /// comparisons are case-sensitive.
    /// </summary>
    public void OnPermissionStatus(string message) {
        string permission = message.Split('#')[0];
        // A message without '#' throws here, before permissionCheck is reset.
        string dialogClosed = message.Split('#')[1];

        // Frees the single permission-dialog slot taken by CheckAndRequestPermission for any
        // well-formed answer, whatever its status.
        permissionCheck = false; // Resetujemo check
        if (permission == "GRANTED") {
        	switch (dialogClosed) {
        		case "CAMERA" :
        			cameraGranted = true;
        			break;
        		case "STORAGE" :
        			storageGranted = true;	
        			break;
        		default :
        			break;
        	}
        } else if (permission == "DENIED") {
        	switch (dialogClosed) {
        		case "CAMERA" : 
        			cameraGranted = false;
        			break;
        		case "STORAGE" :
        			storageGranted = false;
        			break;
        		default :
        			break;
        	}
        }
    }


    // --------------------------- BANNERS MISC

    
    // Called from android banner, zenvirix banner show switching
    public void OnBannerShown(string s) {
    	// Records when the banner appeared, so OnBannerAvailability can hold off an "Available"
    	// message that follows soon after.
    	bannerVisible = true;
    	lastBannerTime = Time.realtimeSinceStartup;

    	// Hide rebel banner
    	if (GameObject.Find("Canvas/ZenvirixBanner") != null) {
    		GameObject.Find("Canvas/ZenvirixBanner").GetComponent<ZenvirixBanner>().HideZenvirixBanner();
    	}
    }

    // HARD REQUIREMENTS callback from andorid
    public void OnBannerAvailability(string message) {
    	// Expects "Available#ID" or "Unavailable#ID". Indexing split[1] throws when there is no
    	// '#'.
    	string[] split = message.Split('#');
    	string status = split[0];
    	string viewtype = split[1];

    	float timeNow = Time.realtimeSinceStartup;
    	// Example: a banner shown at 12.0 s and a message at 15.0 s gives 3.0, so it is ignored; a
    	// message at 18.0 s gives 6.0, so the banner is shown.
    	float timeDifference = Mathf.Abs(timeNow - lastBannerTime);

    	if (status == "Available") {
    		// A banner is requested only if the remove-ads purchase is not owned and more than
    		// five seconds have passed since the last banner was shown.
    		if (!ZenvirixAndroidInApps.removeAdsOwned && timeDifference > 5f) {
	    		// The second field must be an integer; "Available#x" throws a FormatException.
	    		ShowBanner(int.Parse(viewtype));
	    	}

    	} else if (status == "Unavailable") {
    		// HideBanner is called only when a banner is marked visible, but the flag is cleared
    		// either way.
    		if (bannerVisible) {
	    		HideBanner();
	    	}
    		bannerVisible   = false;

    		// jos nisu free, prikazi
    		if (!ZenvirixAndroidInApps.removeAdsOwned) {
    			// Falls back to the in-scene ZenvirixBanner under the Canvas, unless ads were
    			// removed. The path must match exactly for it to be found.
    			if (GameObject.Find("Canvas/ZenvirixBanner") != null) {
    				GameObject.Find("Canvas/ZenvirixBanner").GetComponent<ZenvirixBanner>().ShowZenvirixBanner();
		    	} else {
		    		Debug.Log("Unity : Cant find zenvirix banner");
		    	}
	    	}
    	} else {
    		Debug.Log("UNITY : UNKNOWN BANNER SWITCH MESSAGE");
    	}
    }

    
    //----------------------------------------------------------
    void OnCMSReady(string msg) {
    	// Accepts "true" or "false" and only logs; any other text goes to the default branch.
    	switch (msg) {
    		case "true" :
    			Debug.Log("CMS je inicijalizovan :)");
    			break;
    		case "false" :
    			Debug.Log("Doslo je do greske, CMS jos uvek nije inicijalizovan!");
    			break;
    		default :
    			Debug.Log("GRESKA. Lose prosledjena poruka f-ji OnCMSReady");
    			break;
    	}
    }

    void ShowMessage(string msg) {
    	Debug.Log("showMessage " + msg);
    }
    //----------------------------------------------------------
    void ReturnedValueFromServer(string msg) {
    	string[] split = msg.Split('#'); // split[0] sadrzi vrednost sa servera, split[1] sadrzi option_ID kom je vrednost procitana, split[2] sadrzi field_ID
    	string value_from_server = split[0];
    	string option_id = split[1];
    	string field_id = split[2];
    	
    	// Only option "10" with field "83" is treated as expected. For "42#10#83", 42 is logged
    	// and not stored. A value that itself contains '#' moves the option and field IDs into the
    	// wrong slots.
    	switch (option_id) {
    		case "10" :
    			switch (field_id) {
    				case "83" :
    					Debug.Log("Procitana vrednost sa servera je: " + value_from_server + " , za optionID: " + option_id + " , za fieldID: " + field_id);
            		    break;
    				default :
    					Debug.Log("GRESKA. Lose prosledjena field_ID f-ji ReturnedValueFromServer iz Native dela");
            			break;
    			}
            	break;
    		default :
    			Debug.Log("GRESKA. Lose prosledjena option_ID f-ji ReturnedValueFromServer iz Native dela");
    			break;
    	}
    }
    //----------------------------------------------------------
    void BannerStatus(string message) {
    	// "Ready" and "NotReady" set bannerReady. "NotReady" also clears bannerVisible and shows
    	// the in-scene fallback banner when ads weren't removed.
    	switch (message) {
    		case "Ready" :
    			Debug.Log("BANNER READY");
    			bannerReady = true;

    			break;

			case "NotReady" :
				Debug.Log("BANNER UNAVAILABLE");
    			bannerReady = false;
    			bannerVisible = false;
    			if (!ZenvirixAndroidInApps.removeAdsOwned && GameObject.Find("Canvas/ZenvirixBanner") != null) {
		    		GameObject.Find("Canvas/ZenvirixBanner").GetComponent<ZenvirixBanner>().ShowZenvirixBanner();
		    	}

    			break;

    		default :
    			Debug.Log("GRESKA. Lose prosledjena poruka f-ji BannerStatus");
    			break;
    	}
    }
    //----------------------------------------------------------
    void VideoRewardStatus(string fullMessage) {
    	// Expects "STATUS#VIDEO_ID". A message without '#' throws when split[1] is read.
    	string[] split = fullMessage.Split('#'); // split[0] sadrzi status poruku, split[1] sadrzi videoID

    	string status = split[0];
    	string videoID = split[1];
    	// The video ID picks the branch first, so the same status acts differently for IDs "3" and
    	// "4", and an unknown ID ignores its status.
    	switch (videoID) {
    		case "3" :
    			switch (status) {
    				case "Ready" : 
    					Debug.Log("VIDEO IS READY ID " + videoID);
    					break;
    				case "NotReady" :
    					Debug.Log("VIDEO IS NOT READY ID " + videoID);
    					// A video that isn't ready shows the user a popup instead of failing
    					// silently.
    					ZenvirixAndroidInApps.Instance.CantBuyPopUp("Video unavailable. Please try again later.");
    					break;
    				case "Started" :
    					Debug.Log("VIDEO AD STARTED");
    					break;
    				case "Ended" :
    					Debug.Log("VIDEO AD ENDED");
    					break;
    				case "Reward" :
    					Debug.Log("CE DOBIJES REWARD");
    					// Unlocks whatever item GameScript holds as currentWatchVideoItem when the
    					// reward arrives, so that item must be set before the video is requested.
    					// An analytics event is then logged.
    					GameScript.Instance.UnlockItems(GameScript.Instance.currentWatchVideoItem);
    					LogFlurryEvent("VideoWatched", "VideoWatched", "true");
    					break;
    				default :
    					Debug.Log("Losa poruka prosledjena VideoADAlert-u za ID: " + videoID);
    					break;
    			}
    			break;

    		case "4" : 
    			switch (status) {
    				case "Ready" :
    					Debug.Log("Video sa ID-jem: " + videoID + " je dostupan");
    					break;
    				case "NotReady" :
    					Debug.Log("Video sa ID-jem: " + videoID + " nije dostupan");
    					ZenvirixAndroidInApps.Instance.CantBuyPopUp("Video unavailable. Please try again later.");
    					break;
    				case "Started" :
    					Debug.Log("VIDEO AD STARTED");
    					break;
    				case "Ended" :
    					Debug.Log("VIDEO AD ENDED");
    					break;
    				case "Reward" :
    					Debug.Log("CE DOBIJES REWARD");
    					// The reward for video "4" goes to the contest flow instead of unlocking
    					// an item.
    					GameScript.Instance.ContestWatchVideo(true);
    					break;
    				default :
    					Debug.Log("Losa poruka prosledjena VideoADAlert-u za ID: " + videoID);
    					break;
    			}
    			break;

    		default :
    			Debug.Log("Lose prosledjen ID " + videoID + " VideoADAlert-u");
    			break;
    	}
    }

    /// <summary>
    /// Expects "STATUS#AD_ID" and only logs. It throws when there is no '#'.
    /// </summary>
    void ADstatus(string fullMessage) {
    	string[] split = fullMessage.Split('#'); // split[0] sadrzi status poruku, split[1] sadrzi adID

    	string status = split[0];
    	string adID = split[1];
    	switch (status) {
    		case "Ready" :
    			Debug.Log("Reklama sa ID: " + adID + " je spremna");
    			break;

    		case "NotReady" :
    			Debug.Log("Reklama sa ID: " + adID + " nije spremna");
    			break;

    		default:
    			Debug.Log("GRESKA. Lose prosledjena poruka f-ji ADstatus");
    			break;

    	}
    }

    /// <summary>
    /// Expects "STATUS#AD_ID" and sets interstitialReady from the status.
    /// </summary>
    void InterstitialStatus(string fullMessage) {
    	string[] split = fullMessage.Split('#'); // split[0] sadrzi status poruku, split[1] sadrzi adID

    	string status = split[0];
    	string adID = split[1];
    	switch (status) {
    		case "Ready" :
    			Debug.Log("Interstitial sa ID-jem: " + adID + " je dostupan");
    			// One flag serves every ad ID, so the latest message wins: "Ready#1" followed by
    			// "NotReady#2" leaves it false.
    			interstitialReady = true;
    			break;


    		case "NotReady" :
    			Debug.Log("Interstitial sa ID-jem: " + adID + " nije dostupan");
    			interstitialReady = false;
    			break;


    		default:
    			Debug.Log("GRESKA. Lose prosledjena poruka f-ji InterstitialStatus");
    			break;

    	}
    }

    /// <summary>
    /// Expects "STATUS#AD_ID". A ready stickee ad is shown at once with the same ID.
    /// </summary>
    void StickeeStatus(string fullMessage) {
    	string[] split = fullMessage.Split('#'); // split[0] sadrzi status poruku, split[1] sadrzi adID

    	string status = split[0];
    	string adID = split[1];
    	switch (status) {
    		case "Ready" :
    			Debug.Log("StickeeAd sa ID-jem: " + adID + " je dostupan");
    			// The ID must parse as an int; a non-numeric ID throws a FormatException.
    			ShowStickeeAds(int.Parse(adID));
    			break;


    		case "NotReady" :
    			Debug.Log("StickeeAd sa ID-jem: " + adID + " nije dostupan");
    			break;


    		default:
    			Debug.Log("GRESKA. Lose prosledjena poruka f-ji InterstitialStatus");
    			break;

    	}
    }

    /// <summary>
    /// Only logs the server time string; nothing is stored.
    /// </summary>
    void CurrentTime(string date) {
    	Debug.Log("Trenutno vreme na serveru je: " + date);
    }




   //----------------------------------------- Odavde krece pomocni kod za testiranje i pozivanje pojedinih funkcija

    // metoda koja ce se pozvati preko dugmeta (odnosno pozvace se specificna metoda koja ce pozvati metodu u android delu)
	public void ShowStartInterstitial(int ID) {
		// Like every outgoing call below, this runs a void Java method on the current activity and
		// returns nothing to C#. The int ID is passed as a decimal string.
		try { 
			// The using blocks dispose the JNI references to the class and activity as soon as the
			// call returns.
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
	  			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
	  				jo.Call("ShowStartInterstitial", ID.ToString());
	    		}
	  		}
	  	} catch {
	  		Debug.Log("Error Contacting Android!");
	  	}
	}

	/// <summary>
	/// Asks the activity about banner availability for the given ID.
	/// </summary>
	public void IsBannerAvailable(int ID) {
		try { 
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
	  			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
	  				jo.Call("IsBannerAvailable", ID.ToString());
	    		}
	  		}
	  	} catch {
	  		Debug.Log("Error Contacting Android!");
	  	}
	}

	/// <summary>
	/// Called by OnBannerAvailability with the ID parsed from an "Available" message.
	/// </summary>
	public void ShowBanner(int ID) {
		try { 
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
	  			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
	  				jo.Call("ShowBanner", ID.ToString());
	    		}
	  		}
	  	} catch {
	  		Debug.Log("Error Contacting Android!");
	  	}
	}

	/// <summary>
	/// Takes no ID and passes no arguments, unlike ShowBanner.
	/// </summary>
	public void HideBanner() {
		try { 
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
	  			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
	  				jo.Call("HideBanner");
	    		}
	  		}
	  	} catch {
	  		Debug.Log("Error Contacting Android!");
	  	}
	}

    /// <summary>
    /// Asks the activity about interstitial availability for the given ID.
    /// </summary>
    public void IsInterstitialAvailable(int ID) {
    	try {
    		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
	  			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
	  				jo.Call("IsInterstitialAvailable", ID.ToString());
	    		}
	  		}
	  	} catch {
	  		Debug.Log("Error Contacting Android!");
	  	}
    }

	/// <summary>
	/// Asks the activity to show the interstitial with this ID. interstitialReady is not checked or
	/// changed here.
	/// </summary>
	public void ShowInterstitial(int ID) {
		try { 
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
	  			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
	  				jo.Call("ShowInterstitial", ID.ToString());
	    		}
	  		}
	  	} catch {
	  		Debug.Log("Error Contacting Android!");
	  	}
	}

	/// <summary>
	/// Asks the activity whether the rewarded video with this ID is available.
	/// </summary>
	public void IsVideoRewardAvailable(int ID) {
		try { 
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
	  			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
	  				jo.Call("IsVideoRewardAvailable", ID.ToString());
	    		}
	  		}
	  	} catch {
	  		Debug.Log("Error Contacting Android!");
	  	}
	}

	/// <summary>
	/// Asks the activity to play the rewarded video with this ID.
	/// </summary>
	public void ShowVideoReward(int ID) {
		try { 
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
	  			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
	  				jo.Call("ShowVideoReward", ID.ToString());
	    		}
	  		}
	  	} catch {
	  		Debug.Log("Error Contacting Android!");
	  	}
	}

	/// <summary>
	/// Also called by StickeeStatus once an ad reports "Ready".
	/// </summary>
	public void ShowStickeeAds(int ID) {
		try { 
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
	  			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
	  				jo.Call("ShowStickeeAds", ID.ToString());
	    		}
	  		}
	  	} catch {
	  		Debug.Log("Error Contacting Android!");
	  	}
	}

	/// <summary>
	/// Asks the activity to hide the stickee ad with this ID.
	/// </summary>
	public void HideStickeeAds(int ID) {
		try { 
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
	  			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
	  				jo.Call("HideStickeeAds", ID.ToString());
	    		}
	  		}
	  	} catch {
	  		Debug.Log("Error Contacting Android!");
	  	}
	}

	/// <summary>
	/// Asks the activity whether the stickee ad with this ID is available.
	/// </summary>
	public void IsStickeeAdsAvailable(int ID) {
		try { 
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
	  			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
	  				jo.Call("IsStickeeAdsAvailable", ID.ToString());
	    		}
	  		}
	  	} catch {
	  		Debug.Log("Error Contacting Android!");
	  	}
	}

	/// <summary>
	/// Asks the activity for the server time; nothing is returned here.
	/// </summary>
	public void GetCurrentTimeFromServer() {
		try { 
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
	  			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
	  				jo.Call("GetCurrentTimeFromServer");
	    		}
	  		}
	  	} catch {
	  		Debug.Log("Error Contacting Android!");
	  	}
	}

	/// <summary>
	/// Both IDs are sent as decimal strings to a Java method whose name starts in lower case,
	/// unlike the other calls.
	/// </summary>
	public void GetValueFromServer(int serverOptionID, int serverFieldID) {
		try { 
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
	  			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
	  				jo.Call("getValueFromServer", serverOptionID.ToString(), serverFieldID.ToString());
	    		}
	  		}
	  	} catch {
	  		Debug.Log("Error Contacting Android!");
	  	}
	}

	/// <summary>
	/// Uses the IDs stored by the two setters below. If either setter hasn't run, ToString on null
	/// throws, and the catch logs it as a contact error.
	/// </summary>
	public void GetValueFromServerByButton() {
		try { 
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
	  			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
	  				jo.Call("getValueFromServer", optionID.ToString(), fieldID.ToString());
	    		}
	  		}
	  	} catch {
	  		Debug.Log("Error Contacting Android!");
	  	}
	}

	/// <summary>
	/// Stores the ID as a string for GetValueFromServerByButton.
	/// </summary>
	public void SetOptionIDByButton(int option_ID) {
		optionID = option_ID.ToString();
	}

	/// <summary>
	/// Stores the ID as a string for GetValueFromServerByButton.
	/// </summary>
	public void SetFieldIDByButton(int field_ID) {
		fieldID = field_ID.ToString();
	}

	/// <summary>
	/// Asks the activity whether the ad with this ID is ready for action.
	/// </summary>
	public void IsADreadyForActionForID(int ID) {
		try { 
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
	  			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
	  				jo.Call("IsADreadyForActionForID", ID.ToString());
	    		}
	  		}
	  	} catch {
	  		Debug.Log("Error Contacting Android!");
	  	}
	}

	// Logs flurry event
	public void LogFlurryEvent(string actionName, string parameterName, string parameterValue) {
		// Passes the event name, parameter name and value through unchanged as strings.
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
					jo.Call("LogFlurryEvent", actionName, parameterName, parameterValue);
				}
			}
		} catch {
			Debug.Log("Error Contacting Android!");
		}
	}

	/// <summary>
	/// Only checks the permission and leaves permissionCheck as it is.
	/// </summary>
	public void CheckForPermission(string permission) {
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
					jo.Call("CheckPermission", permission);
				}
			}
		} catch {
			Debug.Log("Error Contacting Android!");
		}
	}

	/// <summary>
	/// Passes the permission name straight through to the activity.
	/// </summary>
	public void CheckAndRequestPermission(string permission) {
		try {
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
					jo.Call("CheckAndRequestPermission", permission);
				}
			}
			// Set only after the Java call succeeds, so a failed call leaves no dialog marked as
			// open. OnPermissionStatus clears it again.
			permissionCheck = true;
		} catch {
			Debug.Log("Error Contacting Android!");
		}
	}
}
