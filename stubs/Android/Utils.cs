/*
 * Stand-in for the app's Java helper com.zenvirix.androidutils.Utils: the gallery folder is a
 * Pictures folder under the data path (GAME_DATA_PATH), and a rescan is only printed, since there is
 * no device gallery here.
 */
using System.IO;
using UnityEngine;

namespace com.zenvirix.androidutils
{
    public class Utils
    {
        public static Utils CreateInstance() { return new Utils(); }

        public void setContext(object activity) { }

        public string returnGalleryFolder() { return Path.Combine(Application.persistentDataPath, "Pictures"); }

        public void RefreshGallery(string path) { Host.Print("[Java] RefreshGallery(" + path + ")"); }
    }
}
