// Stand-in for the Unity engine's textures, sprites, sounds and materials. Nothing is drawn or heard:
// a texture keeps its size (and PNG bytes when it has them), a clip its length.
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        byte[] m_png;
        Color[] m_pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        internal static Texture2D FromFile(string file)
        {
            Texture2D t = new Texture2D(1, 1);
            t.LoadImage(File.ReadAllBytes(file));
            return t;
        }

        /// <summary>Reads the size from a PNG header; the pixels stay blank.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            m_png = data;
            if (data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return true;
        }
        /// <summary>
        /// Gives the bytes last loaded, or a fixed image, whatever pixels were set; Unity encodes
        /// the texture's current pixels.
        /// </summary>
        public byte[] EncodeToPNG() { return m_png ?? BlankPng(); }
        /// <summary>
        /// Copies no pixels and resizes the texture to the source rectangle; Unity writes screen
        /// pixels at the destination without resizing.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { width = (int)source.width; height = (int)source.height; }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool Resize(int w, int h) { width = w; height = h; m_pixels = null; m_png = null; return true; }
        public Color[] GetPixels() { return m_pixels ?? (m_pixels = new Color[width * height]); }
        public void SetPixels(Color[] colors) { m_pixels = colors; }

        static byte[] BlankPng()
        {
            return Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture == null ? "" : texture.name };
        }
    }

    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
    public enum AudioType { UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public class AudioClip : Object
    {
        public float length { get; private set; } = 1f;
        public int frequency { get; private set; } = 44100;
        public int channels { get; private set; } = 1;
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }

        internal static AudioClip FromFile(string file) { return FromBytes(File.ReadAllBytes(file)); }

        /// <summary>A WAV header gives the clip's length; any other sound is one second long.</summary>
        internal static AudioClip FromBytes(byte[] d)
        {
            AudioClip clip = new AudioClip();
            if (d.Length >= 44 && d[0] == 'R' && d[1] == 'I' && d[8] == 'W')
            {
                int channels = BitConverter.ToInt16(d, 22), rate = BitConverter.ToInt32(d, 24), bits = BitConverter.ToInt16(d, 34);
                for (int i = 12; i + 8 <= d.Length; i += 8 + BitConverter.ToInt32(d, i + 4))
                    if (d[i] == 'd' && d[i + 1] == 'a' && d[i + 2] == 't' && d[i + 3] == 'a' && rate > 0 && channels > 0 && bits > 0)
                    {
                        clip.frequency = rate; clip.channels = channels;
                        clip.length = BitConverter.ToInt32(d, i + 4) / (float)(rate * channels * bits / 8);
                        break;
                    }
            }
            return clip;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader here; Unity returns null for a name it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, object> m_values = new System.Collections.Generic.Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public void SetFloat(string name, float value) { m_values[name] = value; }
    }
}
