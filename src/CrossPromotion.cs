/*
 * Downloads promotion data for other apps and writes it into promo UI. Awake keeps this singleton
 * across scene loads and runs a connectivity check. When the check ends, two coroutines run side
 * by side. One fetches an offer-wall XML plus one icon per app; the other fetches an interstitial
 * XML plus start and exit images. Together they fill the static lists and the initialized and
 * hasData flags. Every download step restarts one shared countdown through SetTimer, and Update
 * decrements it, so each wait gives up after timeToWait seconds. UI code later calls
 * InitializeOfferWall or the interstitial initializers, which read those static lists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine.UI;
using System.Linq;
using System.Xml.Linq;

public class CrossPromotion : MonoBehaviour {

	/// <summary>
	/// Set in Awake; the Instance getter searches the scene only while this is still null.
	/// </summary>
	private static CrossPromotion instance;
	
	private string workAsset;
	
	/// <summary>
	/// True only when the connectivity request finished before the countdown ran out and reported
	/// no error; the fetch coroutines and OfferWallIconChanger read it.
	/// </summary>
	public static bool internetOn = false; 
	
	/// <summary>
	/// Each fetch coroutine sets its flag when it ends, whether or not data arrived; the hasData
	/// flags say whether it did.
	/// </summary>
	public static bool offerwallInitialized = false;
	public static bool interstitialInitialized = false;
	
	/// <summary>
	/// Seconds left on the shared countdown; TimerTick lowers it each frame.
	/// </summary>
	private float timerTime;
	public float timeToWait = 4f;
	/// <summary>
	/// True when no countdown is running or the last one ran out; every wait loop stops as soon as
	/// it turns true.
	/// </summary>
	private bool timerExpired = true;
	
	/// <summary>
	/// Becomes true once the offer-wall XML was parsed, even if every icon failed and
	/// ListGamesOfferWall is empty.
	/// </summary>
	public static bool hasData = false;
	public static bool hasDataInterstitial = false;
	
	public struct GameOfferWall
	{
		public string appName;
		public string appLink;
		public Texture appIcon;
	}
	/// <summary>
	/// Holds only apps whose icon downloaded, in XML order; InitializeOfferWall maps entry a to
	/// ScrollView row a.
	/// </summary>
	public static List<GameOfferWall> ListGamesOfferWall = new List<GameOfferWall> ();
	
	public struct GameInterstitial
	{
		public string appLink;
		public Texture appInterstitial;
	}
	/// <summary>
	/// The start image is added before the exit image, so with both present index 0 is start and
	/// index 1 is exit.
	/// </summary>
	public static List<GameInterstitial> ListGamesInterstitial = new List<GameInterstitial> ();

	public static CrossPromotion Instance{
		get
		{
							if (instance == null)
							{
								instance = FindObjectOfType(typeof(CrossPromotion)) as CrossPromotion;
							}

							
							return instance;
		}
							
	}

	/// <summary>
	/// Renames the GameObject and keeps it across scene loads before starting the check that later
	/// starts both fetches.
	/// </summary>
	void Awake () {
		instance = this;
		transform.name = "CrossPromotion";
		
		DontDestroyOnLoad (gameObject);

		StartCoroutine (checkInternetConnection ());
		
		
	}

	void Update() {
		TimerTick ();
	}

	/// <summary>
	/// On timeout isDone is still false, so internetOn ends up false. Both fetches then start
	/// together, and each calls SetTimer on the same countdown.
	/// </summary>
	public IEnumerator checkInternetConnection(){
		
		SetTimer ();
		
		WWW www = new WWW("https://www.google.com");

		while (!timerExpired && !www.isDone) {
			
			yield return new WaitForEndOfFrame();
		}
		
		

		if(www.isDone && www.error == null){
			internetOn = true;
		}else{
			internetOn = false;
		}
		
		StartCoroutine (GetDataForCrossPromotionOfferWall ());
		StartCoroutine (GetDataForCrossPromotionInterstitial ());
		
	}
	
	
	/// <summary>
	/// Skips every /xml/app node whose link contains applicationID, then downloads the remaining
	/// icons one after another, giving each up to timeToWait seconds. An app whose icon errors or
	/// times out is dropped. Example: three nodes, one matching applicationID and one icon timing
	/// out, leave a single entry.
	/// </summary>
	IEnumerator GetDataForCrossPromotionOfferWall () { 
		if (internetOn) {
			WWW www = new WWW ("http://www.promo-content.example/content/CrossPromotionUnity/Android/offerwall.xml");
			SetTimer ();

			while (!www.isDone && !timerExpired) {
			
				yield return new WaitForEndOfFrame ();
			}
				
			// An error or timeout while loading the XML goes to the else branch, which marks the
			// offer wall initialized with hasData false.
			if (www.isDone && www.error == null && !timerExpired) {
			
			
				workAsset = www.data;
			
				XmlDocument xml = new XmlDocument ();
				xml.LoadXml (workAsset);
			
				XElement xmlNov = XElement.Parse (workAsset);
			
				IEnumerable<XElement> xmls = xmlNov.Elements ();
				int numberOfApps = xmls.Count ();
			
			
				// Expects a root element named xml holding app elements with link, name and icon
				// children; SelectSingleNode returns null for a missing child, and reading
				// InnerText on it throws.
				XmlNodeList appNodes = xml.SelectNodes ("/xml/app");
			
				foreach (XmlNode node in appNodes) {
				
					if (!node.SelectSingleNode ("link").InnerText.Contains (ZenvirixCMS.applicationID)) {
					
						GameOfferWall AppForPromotion = new GameOfferWall {
						
							appName = node.SelectSingleNode ("name").InnerText,
						
						};
						AppForPromotion.appLink = node.SelectSingleNode ("link").InnerText;
					
						// The icon text is a file name without extension; .png is appended, and
						// EscapeUriString escapes characters such as spaces.
						string putanja = "http://www.promo-content.example/content/CrossPromotionUnity/Android/icons/" + node.SelectSingleNode ("icon").InnerText + ".png";
					

						WWW iconTex = new WWW (Uri.EscapeUriString (putanja));
						
						// Restarting the countdown here gives each icon its own timeToWait budget.
						SetTimer ();

						while (!iconTex.isDone && !timerExpired) {
						
							yield return new WaitForEndOfFrame ();
						}
						
		
								if (iconTex.error == null && iconTex.isDone && !timerExpired && iconTex.texture != null) {

									AppForPromotion.appIcon = iconTex.texture;
				
				
									ListGamesOfferWall.Add (AppForPromotion);

								} 
								iconTex.Dispose ();

						
					

					}
				}


				// Set after the loop whether or not any icon arrived.
				offerwallInitialized = true;
					Debug.Log("ListGamesOfferWall "+ListGamesOfferWall.Count);
				hasData = true;
			} else {
				Debug.Log(("Lokalna podesavanja").Colored(Colors.red) + www.error);
				offerwallInitialized = true;
				hasData = false;
			}
		} else {
		Debug.Log(("Nema net").Colored(Colors.red));
			offerwallInitialized = true;
			hasData = false;
		}
		
	}
	
	/// <summary>
	/// Reads one appStart and one appExit node. If either link contains applicationID, no images
	/// are fetched and hasDataInterstitial stays false, so both initializers leave the pop-up
	/// unchanged. Otherwise it downloads the start image, then the exit image, from the Portrait
	/// folder.
	/// </summary>
	IEnumerator GetDataForCrossPromotionInterstitial() { 
		if (internetOn) {

			WWW www = new WWW ("http://www.promo-content.example/content/CrossPromotionUnity/Android/interstitial.xml");
			SetTimer ();

			while (!www.isDone && !timerExpired) {
			
				yield return new WaitForEndOfFrame ();
			}
			
			if (www.error == null && www.isDone && !timerExpired) {
			
				workAsset = www.text;
			
				XmlDocument xml = new XmlDocument ();
				xml.LoadXml (workAsset);
			
			
				// Both nodes must exist; a missing one makes the later InnerText access throw.
				XmlNode appStartNode = xml.SelectSingleNode ("xml/appStart");
				XmlNode appExitNode = xml.SelectSingleNode ("xml/appExit");

				if (appStartNode.SelectSingleNode ("link").InnerText.Contains (ZenvirixCMS.applicationID)) {
					
					hasDataInterstitial = false;
					interstitialInitialized = true;
					
				} else if(appExitNode.SelectSingleNode ("link").InnerText.Contains (ZenvirixCMS.applicationID)){
						hasDataInterstitial = false;
						interstitialInitialized = true;
				}else {
				
					GameInterstitial appStartInterstitial = new GameInterstitial {
					
						appLink = appStartNode.SelectSingleNode ("link").InnerText,
					
					};
					string putanjaStartInterstitial = "http://www.promo-content.example/content/CrossPromotionUnity/Android/interstitial/Portrait/" + appStartNode.SelectSingleNode ("interstitial").InnerText + ".png";
					WWW interstitialTexStart = new WWW (Uri.EscapeUriString (putanjaStartInterstitial));
					
					SetTimer ();

					while (!interstitialTexStart.isDone && !timerExpired) {
					
						yield return new WaitForEndOfFrame ();
					}
					
							// If the start image fails, a successful exit image ends up alone at
							// index 0; the initializers then use the defaults because Count is not
							// 2.
							if (interstitialTexStart.error == null && interstitialTexStart.isDone && !timerExpired) {
									if (interstitialTexStart.texture != null) {
											appStartInterstitial.appInterstitial = interstitialTexStart.texture;
											ListGamesInterstitial.Add (appStartInterstitial);
									}

							}
					
					
	
					GameInterstitial appExitInterstitial = new GameInterstitial {
					
						appLink = appExitNode.SelectSingleNode ("link").InnerText,
					
					};
					
					string putanjaExitInterstitial = "http://www.promo-content.example/content/CrossPromotionUnity/Android/interstitial/Portrait/" + appExitNode.SelectSingleNode ("interstitial").InnerText + ".png";
					WWW interstitialTexExit = new WWW (Uri.EscapeUriString (putanjaExitInterstitial));
					
					SetTimer ();

					while (!interstitialTexExit.isDone && !timerExpired) {
		
						yield return new WaitForEndOfFrame ();
					}
					
					
				
							if (interstitialTexExit.error == null && interstitialTexExit.isDone && !timerExpired) {
									if (interstitialTexExit.texture != null) {
											appExitInterstitial.appInterstitial = interstitialTexExit.texture;
											ListGamesInterstitial.Add (appExitInterstitial);
									}

							}
					
					// Set after both attempts, so hasDataInterstitial can be true while the list
					// holds fewer than two entries.
					interstitialInitialized = true;
					hasDataInterstitial = true;
				}
			} else {
				hasDataInterstitial = false;
				interstitialInitialized = true;
			}
		} else {
			hasDataInterstitial = false;
			interstitialInitialized = true;
		}
	}

	/// <summary>
	/// obj must contain the ScrollView path with at least ListGamesOfferWall.Count children. In
	/// each row the icon RawImage sits under child 1's first child, the name Text is child 2, and
	/// OfferWallLink is on the row itself. Rows past the list keep their contents.
	/// </summary>
	public void InitializeOfferWall (Transform obj)
	{
		if (hasData) {
			for (int a=0; a<ListGamesOfferWall.Count; a++) {
				Debug.Log ("Ima " +  obj.Find ("PopUps/PopUpCrossPromotionOfferWall/AnimationHolder/Body/ContentHolder/ContentBg/ScrollView").transform.GetChild (a).GetChild (1).name);
				obj.Find ("PopUps/PopUpCrossPromotionOfferWall/AnimationHolder/Body/ContentHolder/ContentBg/ScrollView").transform.GetChild (a).
				GetChild (1).GetChild (0).GetComponent<RawImage> ().texture = ListGamesOfferWall [a].appIcon;
				obj.Find ("PopUps/PopUpCrossPromotionOfferWall/AnimationHolder/Body/ContentHolder/ContentBg/ScrollView").transform.GetChild (a).
				GetChild (2).GetComponent<Text> ().text = ListGamesOfferWall [a].appName;
				
				obj.Find ("PopUps/PopUpCrossPromotionOfferWall/AnimationHolder/Body/ContentHolder/ContentBg/ScrollView").transform.GetChild (a).
				GetComponent<OfferWallLink> ().appLink = ListGamesOfferWall [a].appLink;
			}
		}	
	}
	
	/// <summary>
	/// Uses the downloaded start image only when both interstitials arrived; otherwise it copies
	/// the startInterstitial texture and link stored on InterstitialLink. When hasDataInterstitial
	/// is false nothing changes. Needs an active object named Canvas.
	/// </summary>
	public void InitializeStartInterstitial ()
	{
		if (hasDataInterstitial) {
			if (ListGamesInterstitial.Count == 2) {
				GameObject.Find ("Canvas").transform.Find ("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<RawImage> ().texture = ListGamesInterstitial [0].appInterstitial;
				GameObject.Find ("Canvas").transform.Find ("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<InterstitialLink> ().appLink = ListGamesInterstitial [0].appLink;
			} else {
				GameObject.Find ("Canvas").transform.Find ("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<RawImage> ().texture = GameObject.Find ("Canvas").transform.Find ("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<InterstitialLink> ().startInterstitial;
				GameObject.Find ("Canvas").transform.Find ("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<InterstitialLink> ().appLink = GameObject.Find ("Canvas").transform.Find ("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<InterstitialLink> ().startInterstitialLink;					
			}
		}
		
	}
	
	/// <summary>
	/// Same flow as the start version, but it uses index 1 and the exit defaults.
	/// </summary>
	public void InitializeExitInterstitial ()
	{
		if (hasDataInterstitial) {
			if (ListGamesInterstitial.Count == 2) {
				GameObject.Find ("Canvas").transform.Find ("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<RawImage> ().texture = ListGamesInterstitial [1].appInterstitial;
				GameObject.Find ("Canvas").transform.Find ("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<InterstitialLink> ().appLink = ListGamesInterstitial [1].appLink;
			} else {
				GameObject.Find ("Canvas").transform.Find ("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<RawImage> ().texture = GameObject.Find ("Canvas").transform.Find ("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<InterstitialLink> ().exitInterstitial;
				GameObject.Find ("Canvas").transform.Find ("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<InterstitialLink> ().appLink = GameObject.Find ("Canvas").transform.Find ("PopUps/PopUpInterstitial/AnimationHolder/Body/ContentHolder/InterstitialPicture").GetComponent<InterstitialLink> ().exitInterstitialLink;					
			}
		}
		
	}	
	
	/// <summary>
	/// Restarts the shared countdown at timeToWait; a call made while another wait is running
	/// lengthens that wait too.
	/// </summary>
	public void SetTimer() {
		timerExpired = false;
		timerTime = timeToWait;
	}
	
	/// <summary>
	/// Time.deltaTime is scaled time, so the countdown stalls while Time.timeScale is 0. Example:
	/// with timeToWait 4 at 60 frames per second, expiry comes after about 240 frames.
	/// </summary>
	void TimerTick(){
		if (timerExpired == false) { 
			if(timerTime > 0)
			{
				timerTime -= Time.deltaTime;
			}
			
			if(timerTime <=0f)
			{
				timerExpired = true;
			}	
		}
	}
	

}
