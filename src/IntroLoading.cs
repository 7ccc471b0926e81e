/*
 * Switches to the scene named Splash when LoadSpashScreen is called.
 */
using UnityEngine;
public class IntroLoading : MonoBehaviour
{
    #region CUSTOM METHODS
    public void LoadSpashScreen() {
        Application.LoadLevel("Splash");
    }
    #endregion
}
