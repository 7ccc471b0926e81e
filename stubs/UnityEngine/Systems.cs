/*
 * Stand-in for Unity's engine services: Time, Screen, Input, Application, Debug, PlayerPrefs,
 * Resources, Camera, Physics (raycasts against mesh colliders) and WWW (a real HTTP GET). The
 * settings are environment variables: GAME_DATA_PATH (persistentDataPath) and GAME_PROMO_URL (the
 * base URL that every WWW request goes to).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float time;
        public static float fixedDeltaTime = 0.02f;
        public static float realtimeSinceStartup;

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            realtimeSinceStartup += dt;
        }

        internal static void Reset() { deltaTime = time = realtimeSinceStartup = 0f; }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height are fixed values here, while Unity reports the actual display
        /// resolution.
        /// </summary>
        public static int width = 480;
        public static int height = 800;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        static readonly List<Touch> touches = new List<Touch>();

        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return down[button]; }
        public static bool GetMouseButtonUp(int button) { return up[button]; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        public static bool GetKeyDown(string name) { return Enum.TryParse(name, true, out KeyCode k) && GetKeyDown(k); }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        /// <summary>Host side: a key pressed and let go within the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
            keysUp.Add(key);
        }

        /// <summary>Host side: one finger (and the mouse's first button) at a screen position for the next frame.</summary>
        public static void Pointer(Vector2 position, TouchPhase phase)
        {
            Vector2 delta = touches.Count > 0 ? position - touches[0].position : Vector2.zero;
            mousePosition = position;
            held[0] = phase != TouchPhase.Ended;
            down[0] = phase == TouchPhase.Began;
            up[0] = phase == TouchPhase.Ended;
            touches.Clear();
            touches.Add(new Touch { fingerId = 0, position = position, deltaPosition = delta, phase = phase });
        }

        internal static void EndFrame()
        {
            Array.Clear(down, 0, 3);
            Array.Clear(up, 0, 3);
            keysDown.Clear();
            keysUp.Clear();
            for (int i = touches.Count - 1; i >= 0; i--)
            {
                Touch t = touches[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) touches.RemoveAt(i);
                else
                {
                    t.phase = TouchPhase.Stationary;
                    t.deltaPosition = Vector2.zero;
                    touches[i] = t;
                }
            }
        }

        internal static void Reset()
        {
            EndFrame();
            touches.Clear();
            Array.Clear(held, 0, 3);
            mousePosition = Vector3.zero;
        }
    }

    public static class Application
    {
        /// <summary>
        /// The platform is fixed to Android here, whatever the host actually runs on.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static readonly List<string> openedURLs = new List<string>();
        public static bool quitRequested;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.CurrentDirectory, "userdata");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string loadedLevelName { get { return Host.loadedLevelName; } }

        public static void LoadLevel(string name) { Host.RequestLoad(name); }

        /// <summary>
        /// The URL is only recorded and printed here, unlike Unity, which hands it to the system to
        /// open.
        /// </summary>
        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Host.Print("[OpenURL] " + url);
        }

        /// <summary>
        /// Quit only sets a flag and prints here, unlike Unity, where the player shuts down.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
            Host.Print("[Quit]");
        }

        internal static void Reset()
        {
            openedURLs.Clear();
            quitRequested = false;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Print(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Host.Print("Warning: " + message); }
        public static void LogError(object message) { Host.Print("Error: " + message); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string v = p[2].Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
                        values[p[0]] = p[1] == "i" ? int.Parse(v) : (object)v;
                    }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }

        /// <summary>
        /// Values reach the file only through this call here, unlike Unity, which also writes
        /// preferences to disk on application quit.
        /// </summary>
        public static void Save()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string type = pair.Value is int ? "i" : "s";
                string v = Convert.ToString(pair.Value, CultureInfo.InvariantCulture).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
                text.Append(pair.Key).Append('\t').Append(type).Append('\t').Append(v).Append('\n');
            }
            File.WriteAllText(FilePath, text.ToString());
        }

        /// <summary>Host side: forgets what is in memory, so the next read comes from the saved file.</summary>
        public static void Reload() { values = null; }

        /// <summary>Host side: the saved values, for the start's prefs command.</summary>
        public static IEnumerable<KeyValuePair<string, object>> All() { return Values; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        // The art is not shipped: every path gives a blank, one-colour placeholder named by its path.
        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).Name + ":" + path;
            if (cache.TryGetValue(key, out Object found)) return (T)found;
            Object asset = null;
            if (typeof(T) == typeof(Texture2D) || typeof(T) == typeof(Texture)) asset = Texture2D.Blank(path);
            else if (typeof(T) == typeof(Sprite)) asset = Sprite.Create(Texture2D.Blank(path), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
            else if (typeof(T) == typeof(AudioClip)) asset = new AudioClip();
            if (asset == null) return null;
            asset.name = path;
            cache[key] = asset;
            return (T)asset;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.SceneObjects())
                    if (go.activeInHierarchy && go.tag == "MainCamera" && go.GetComponent<Camera>() != null) return go.GetComponent<Camera>();
                return null;
            }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        /// <summary>
        /// The camera is treated as orthographic with no rotation, and its projection settings are
        /// not read here, unlike Unity, which uses the full projection and transform.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / pixelWidth * 2f - 1f) * orthographicSize * aspect, c.y + (p.y / pixelHeight * 2f - 1f) * orthographicSize, c.z + p.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), Vector3.forward);
        }

        /// <summary>
        /// Rendering is an empty body here, unlike Unity, where the camera draws the scene.
        /// </summary>
        public void Render() { }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            bool any = false;
            foreach (GameObject go in Host.SceneObjects())
            {
                // Only MeshColliders are tested here, unlike Unity, where raycasts hit every
                // collider type.
                MeshCollider col = go.GetComponent<MeshCollider>();
                if (col == null || !col.enabled || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                Mesh mesh = col.sharedMesh ?? go.GetComponent<MeshFilter>()?.mesh;
                if (mesh == null) continue;
                // Vertices are used as they are, without the object's transform, unlike Unity,
                // which tests the collider in world space.
                for (int t = 0; t + 2 < mesh.triangles.Length; t += 3)
                {
                    int i0 = mesh.triangles[t], i1 = mesh.triangles[t + 1], i2 = mesh.triangles[t + 2];
                    if (!Intersect(ray, mesh.vertices[i0], mesh.vertices[i1], mesh.vertices[i2], out float dist, out float u, out float v)) continue;
                    if (dist > maxDistance || dist >= hit.distance) continue;
                    any = true;
                    hit.distance = dist;
                    hit.point = ray.origin + ray.direction * dist;
                    hit.collider = col;
                    if (mesh.uv != null && mesh.uv.Length == mesh.vertices.Length)
                        hit.textureCoord = mesh.uv[i0] * (1 - u - v) + mesh.uv[i1] * u + mesh.uv[i2] * v;
                }
            }
            return any;
        }

        // Möller–Trumbore ray and triangle intersection, both faces.
        static bool Intersect(Ray ray, Vector3 a, Vector3 b, Vector3 c, out float dist, out float u, out float v)
        {
            dist = u = v = 0;
            Vector3 e1 = b - a, e2 = c - a;
            Vector3 p = Vector3.Cross(ray.direction, e2);
            float det = Vector3.Dot(e1, p);
            // Back faces count as hits here, unlike Unity, whose mesh-collider raycasts skip back
            // faces by default.
            if (Math.Abs(det) < 1e-8f) return false;
            Vector3 s = ray.origin - a;
            u = Vector3.Dot(s, p) / det;
            if (u < 0 || u > 1) return false;
            Vector3 q = Vector3.Cross(s, e1);
            v = Vector3.Dot(ray.direction, q) / det;
            if (v < 0 || u + v > 1) return false;
            dist = Vector3.Dot(e2, q) / det;
            return dist >= 0;
        }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        static readonly List<WWW> pending = new List<WWW>();
        readonly Task request;
        byte[] body;
        string failure;
        Texture2D decoded;

        public readonly string url;

        /// <summary>Every request's scheme and host go to this base URL (setting GAME_PROMO_URL).</summary>
        public static string baseURL = Environment.GetEnvironmentVariable("GAME_PROMO_URL") ?? "http://127.0.0.1:8765";

        public WWW(string url)
        {
            this.url = url;
            Uri original = new Uri(url);
            Uri target = new Uri(baseURL.TrimEnd('/') + original.PathAndQuery);
            request = Fetch(target);
            lock (pending) pending.Add(this);
        }

        async Task Fetch(Uri target)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(target).ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode) body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    else failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { failure = e.Message; }
        }

        public bool isDone { get { return request.IsCompleted; } }
        public string error { get { return isDone ? failure : null; } }
        public byte[] bytes { get { return isDone ? body : null; } }
        public string text { get { return bytes == null ? "" : new UTF8Encoding(false).GetString(body).TrimStart('\uFEFF'); } }
        public string data { get { return text; } }

        public Texture2D texture
        {
            get
            {
                if (decoded == null && bytes != null) decoded = Texture2D.Decode(body, url);
                return decoded;
            }
        }

        /// <summary>
        /// Dispose does nothing here, unlike Unity, where disposing a WWW aborts its request.
        /// </summary>
        public void Dispose() { }

        /// <summary>Lets the requests in flight finish before the frame goes on (bounded by the client's timeout).</summary>
        internal static void WaitPending()
        {
            WWW[] waiting;
            lock (pending)
            {
                waiting = pending.ToArray();
                pending.Clear();
            }
            foreach (WWW w in waiting) w.request.Wait(TimeSpan.FromSeconds(12));
        }
    }
}
