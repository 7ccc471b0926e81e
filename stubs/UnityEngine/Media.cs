/*
 * Stand-in for Unity's textures, sprites, materials, meshes, renderers, particles, audio and
 * animators. There is no renderer: textures are plain RGBA pixel arrays (PNG through StbImageSharp and
 * StbImageWriteSharp), a sound is a line in the log, an animator remembers its parameters and state.
 */
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
        public virtual int width { get { return 0; } }
        public virtual int height { get { return 0; } }
    }

    public class Texture2D : Texture
    {
        int w, h;
        Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        /// <summary>
        /// Format and mipmap are ignored: pixels are always RGBA32, where Unity keeps the given
        /// format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            w = width;
            h = height;
            pixels = new Color32[w * h];
        }

        public override int width { get { return w; } }
        public override int height { get { return h; } }

        public Color GetPixel(int x, int y)
        {
            // Coordinates are always clamped, whereas Unity wraps or clamps them according to
            // wrapMode.
            return pixels[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)];
        }

        public Color[] GetPixels()
        {
            Color[] result = new Color[pixels.Length];
            for (int i = 0; i < pixels.Length; i++) result[i] = pixels[i];
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < pixels.Length; i++) pixels[i] = colors[i];
        }

        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }

        public void SetPixels32(Color32[] colors) { System.Array.Copy(colors, pixels, pixels.Length); }

        public void LoadRawTextureData(byte[] data)
        {
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
        }

        public bool Resize(int width, int height)
        {
            w = width;
            h = height;
            pixels = new Color32[w * h];
            return true;
        }

        /// <summary>
        /// Apply does nothing, since there is no GPU copy: pixel changes are seen at once, where
        /// Unity needs Apply to upload them.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        /// <summary>Reads from the screen, which is plain here: nothing is rendered, so the region is black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height && destY + y < h; y++)
                for (int x = 0; x < (int)source.width && destX + x < w; x++)
                    pixels[(destY + y) * w + destX + x] = new Color32(0, 0, 0, 255);
        }

        public byte[] EncodeToPNG()
        {
            byte[] raw = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[(h - 1 - y) * w + x];
                    int p = (y * w + x) * 4;
                    raw[p] = c.r; raw[p + 1] = c.g; raw[p + 2] = c.b; raw[p + 3] = c.a;
                }
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WritePng(raw, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        internal static Texture2D Decode(byte[] data, string name)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (System.Exception) { return null; }
            Texture2D tex = new Texture2D(image.Width, image.Height) { name = name };
            for (int y = 0; y < image.Height; y++)
                for (int x = 0; x < image.Width; x++)
                {
                    int p = ((image.Height - 1 - y) * image.Width + x) * 4;
                    tex.pixels[y * image.Width + x] = new Color32(image.Data[p], image.Data[p + 1], image.Data[p + 2], image.Data[p + 3]);
                }
            return tex;
        }

        internal static Texture2D Blank(string name)
        {
            Texture2D tex = new Texture2D(8, 8) { name = name };
            for (int i = 0; i < tex.pixels.Length; i++) tex.pixels[i] = new Color32(255, 255, 255, 255);
            return tex;
        }

        internal override Object CloneAsset()
        {
            Texture2D copy = (Texture2D)base.CloneAsset();
            copy.pixels = (Color32[])pixels.Clone();
            return copy;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    public class Material : Object
    {
        readonly HashSet<string> properties;
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        /// <summary>Host side: a material whose shader has the given texture properties.</summary>
        public Material(string name, params string[] textureProperties)
        {
            this.name = name;
            properties = new HashSet<string>(textureProperties);
        }

        public bool HasProperty(string propertyName) { return properties.Contains(propertyName); }

        public Texture GetTexture(string propertyName) { return textures.TryGetValue(propertyName, out Texture t) ? t : null; }

        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public Vector4[] tangents = new Vector4[0];
        public Vector3[] normals = new Vector3[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
            tangents = new Vector4[0];
            normals = new Vector3[0];
        }

        /// <summary>
        /// Every normal is set to (0, 0, -1) rather than computed from the triangles as Unity does.
        /// </summary>
        public void RecalculateNormals()
        {
            normals = new Vector3[vertices.Length];
            for (int i = 0; i < normals.Length; i++) normals[i] = new Vector3(0, 0, -1);
        }
    }

    public class MeshFilter : Component
    {
        Mesh meshData;

        /// <summary>
        /// Unity's mesh gives an instance copy of the shared mesh on first read; here both return
        /// the same object, so edits through one show through the other.
        /// </summary>
        public Mesh mesh { get { return meshData ?? (meshData = new Mesh()); } set { meshData = value; } }
        public Mesh sharedMesh { get { return meshData; } set { meshData = value; } }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class CanvasRenderer : Component
    {
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        bool playing;
        float startedAt;

        public bool isPlaying { get { return playing && (loop || clip == null || Time.time - startedAt < clip.length); } }

        public void Play()
        {
            playing = true;
            startedAt = Time.time;
            Host.Print("[Sound] " + (clip == null ? "none" : clip.name));
        }

        public void Stop() { playing = false; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>The last state played, for the host to read.</summary>
        public string currentState = "";

        public void SetBool(string parameter, bool value) { bools[parameter] = value; }

        public bool GetBool(string parameter) { return bools.TryGetValue(parameter, out bool v) && v; }

        /// <summary>
        /// Only records the name: there is no state machine, so no transitions run and the bool
        /// parameters never change the state, unlike Unity.
        /// </summary>
        public void Play(string stateName) { currentState = stateName; }
    }
}
