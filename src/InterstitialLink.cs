using UnityEngine;

public class InterstitialLink : MonoBehaviour {

	public string appLink;
	public Texture startInterstitial;
	public Texture exitInterstitial;
	
	public string startInterstitialLink;
	public string exitInterstitialLink;

	public void GetApp(){
		
		string marketPlace = string.Empty;
		
		// Only the text between the first and second '?' is kept; appLink must not be null, and
		// without a '?' it opens unchanged.
		string[] linkParts = appLink.Split('?');
		if (linkParts.Length > 1)
		{
			marketPlace = "market://details?"+linkParts[1];
		}
		Debug.Log (marketPlace);
		if(!string.IsNullOrEmpty(marketPlace))
		{
			Application.OpenURL(marketPlace);
		}
		else
		{
			Application.OpenURL(appLink);
		}
	}
}
