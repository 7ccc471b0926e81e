/*
 * Loads the scene set in nextScene, or Splash if none.
 */
using UnityEngine;

public class PreloadScript : MonoBehaviour {

	public static string nextScene;

	void Start ()
	{
		if (nextScene == null)
			nextScene = "Splash";
		
		Application.LoadLevel (nextScene);
	}

}
