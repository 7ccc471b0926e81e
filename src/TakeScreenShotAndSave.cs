/*
 * Captures the screen as a PNG and places it in the phone's gallery. Awake builds two folders
 * named by directoryName, one in app storage and one under the gallery folder reported by a Java
 * helper. TakeShot runs TakeScreenShot as a coroutine. The coroutine writes the file into app
 * storage, moves it to the gallery folder, then asks the helper to rescan that path so the gallery
 * lists it.
 */
using System.IO;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TakeScreenShotAndSave : MonoBehaviour
{
    #region Fields

    private string screenshotsPath;
    private string albumPath;
    public string directoryName;
    public GameObject[] buttons;

    #endregion

    #region Private Methods

    /// <summary>
    /// Both paths get a trailing slash only after the folders are created, so later code can append
    /// a file name directly. Without a gallery folder the album path stays empty.
    /// </summary>
    private void Awake()
    {
        ZenvirixCMS.Instance.CheckForPermission("STORAGE");

        screenshotsPath = Application.persistentDataPath + "/" + directoryName;
        string galleryFolder = ReturnGalleryFolder ();
        albumPath = galleryFolder + "/" + directoryName;
        if (!Directory.Exists(screenshotsPath))
        {
          Directory.CreateDirectory(screenshotsPath);
        }

        if (galleryFolder != string.Empty && !Directory.Exists(albumPath))
        {
            Directory.CreateDirectory(albumPath);
        }

        screenshotsPath += "/";
        albumPath = galleryFolder != string.Empty ? albumPath + "/" : string.Empty;
    }

    #endregion

    #region Public Methods

    public void TakeShot(string fName)
    {
        StartCoroutine(TakeScreenShot(fName));
    }

    #endregion

    /// <summary>
    /// On Android it asks the Java helper, bound to the current activity, for the gallery folder
    /// path; on other platforms it returns an empty string.
    /// </summary>
    string ReturnGalleryFolder ()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaObject activity;
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }

            using (AndroidJavaClass jc = new AndroidJavaClass("com.zenvirix.androidutils.Utils"))
            {
                if (jc != null)
                {
                    AndroidJavaObject unityClass = jc.CallStatic<AndroidJavaObject>("CreateInstance");
                    unityClass.Call("setContext", activity);

                    string galleryFolderPath = unityClass.Call<string>("returnGalleryFolder", new object[] { });
                    return galleryFolderPath;
                }
            }
        }

        return string.Empty;
    }

    public void RefreshGalleryFolder (string path)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaObject activity;
            AndroidJavaObject unityClass;
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }

            using (AndroidJavaClass jc = new AndroidJavaClass("com.zenvirix.androidutils.Utils"))
            {
                if (jc != null)
                {
                    unityClass = jc.CallStatic<AndroidJavaObject>("CreateInstance");
                    unityClass.Call("setContext", activity);

                    // The rescan is posted to the Android UI thread with runOnUiThread rather than
                    // run on Unity's thread.
                    activity.Call ("runOnUiThread", new AndroidJavaRunnable(() => 
                        {
                            unityClass.Call("RefreshGallery", path);
                        }));                                        
                }
            }
            }
    }

    public IEnumerator TakeScreenShot(string fName)
    {
        var texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);

        // ReadPixels must run after the frame is rendered, so the coroutine waits for the end of
        // the frame before reading; RGB24 drops the alpha channel.
        yield return new WaitForEndOfFrame();

        texture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
        texture.Apply(false, false);

        var bytes = texture.EncodeToPNG();
        Destroy(texture);

        string filePath = screenshotsPath + fName;

        Debug.Log("Unity cs path " + filePath);
        Debug.Log("Unity album path " + albumPath + "/" + fName);
        File.WriteAllBytes(filePath, bytes);

        yield return new WaitForSeconds(0.2f);

        if (albumPath != string.Empty)
        {
            // If the move fails, for example because a file of that name already exists, only the
            // message is logged. The PNG then stays in app storage, and the gallery rescan below
            // still runs.
            try
            {
                File.Move(filePath, albumPath + "/" + fName);
            }
            catch (System.Exception exception)
            {
                Debug.Log(exception.Message);
            }
        }

        RefreshGalleryFolder(albumPath + "/" + fName);
    }
}
