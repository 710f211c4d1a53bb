// Part of the stand-in for the Unity engine: textures, sprites, text assets, asset bundles, audio, materials, renderers, animators.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        byte[] mEncoded;

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        // Size from the PNG header; anything else gives Unity's 8x8 placeholder and false.
        public bool LoadImage(byte[] data)
        {
            mEncoded = data;
            // JPG bytes fail this check even though Unity's LoadImage decodes JPG, so a JPG loads
            // here as the 8x8 placeholder and returns false.
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            width = height = 8;
            return false;
        }

        // The stand-in keeps no pixels: the PNG the texture was loaded from, or blank data.
        public byte[] EncodeToPNG() { return mEncoded ?? new byte[width * height * 4]; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        /// <summary>
        /// The pixelsPerUnit argument is dropped and the sprite has no such property, unlike
        /// Unity's Sprite, which keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] mBytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { mBytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { mBytes = bytes; }
        public string text { get { return Net.Utf8(mBytes); } }
        public byte[] bytes { get { return mBytes; } }
        public override string ToString() { return text; }
    }

    public class RuntimeAnimatorController : Object { }

    public sealed class AssetBundle : Object
    {
        Object mMain;
        public Object mainAsset { get { return mMain; } }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return FromBytes(File.ReadAllBytes(path), path);
        }

        // The stand-in bundle holds one asset, typed by the file's extension.
        internal static AssetBundle FromBytes(byte[] data, string path)
        {
            string file = Path.GetFileName(path.Split('?')[0]);
            string name = Path.GetFileNameWithoutExtension(file);
            Object main;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".json":
                case ".txt":
                    main = new TextAsset(data);
                    break;
                case ".png":
                case ".jpg":
                    Texture2D t = new Texture2D(2, 2);
                    t.LoadImage(data);
                    main = t;
                    break;
                case ".wav":
                case ".mp3":
                case ".ogg":
                    main = AudioClip.FromBytes(data, name);
                    break;
                case ".controller":
                    main = new RuntimeAnimatorController();
                    break;
                default:
                    main = new GameObject(name, true, null);
                    break;
            }
            main.name = name;
            return new AssetBundle { mMain = main, name = name };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects && mMain != null) mMain.mDestroyed = true;
            mDestroyed = true;
        }
    }

    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }

        internal void SetSamples(int n) { samples = n; }

        // The stand-in carries no sound: the samples read as silence.
        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Clear(data, 0, data.Length);
            return true;
        }

        // WAV sizes come from the header; compressed data is taken as 128 kbit/s at 44.1 kHz.
        internal static AudioClip FromBytes(byte[] d, string name)
        {
            if (d.Length >= 12 && Encoding.ASCII.GetString(d, 0, 4) == "RIFF" && Encoding.ASCII.GetString(d, 8, 4) == "WAVE")
            {
                int ch = 1, freq = 44100, bits = 16, pos = 12;
                while (pos + 8 <= d.Length)
                {
                    string id = Encoding.ASCII.GetString(d, pos, 4);
                    int size = BitConverter.ToInt32(d, pos + 4);
                    if (id == "fmt " && pos + 24 <= d.Length)
                    {
                        ch = BitConverter.ToInt16(d, pos + 10);
                        freq = BitConverter.ToInt32(d, pos + 12);
                        bits = BitConverter.ToInt16(d, pos + 22);
                    }
                    if (id == "data")
                    {
                        int bytes = Math.Min(size, d.Length - pos - 8);
                        return Create(name, bytes / Math.Max(1, ch * bits / 8), ch, freq, false);
                    }
                    pos += 8 + Math.Max(0, size) + (size & 1);
                }
                return Create(name, 0, ch, freq, false);
            }
            return Create(name, (int)(d.Length * 8L * 44100 / 128000), 1, 44100, false);
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;
        [NonSerialized] bool mPlaying;
        [NonSerialized] float mStart, mPausedAt = -1;

        public bool isPlaying
        {
            get
            {
                // Unity reports what its audio system is actually playing; here a non-looping clip
                // counts as finished once the game time since Play reaches its length divided by
                // the absolute pitch, so a 2 s clip at pitch 2 stops being reported after 1 s.
                if (mPlaying && !loop && clip != null && Time.time - mStart >= clip.length / Math.Max(0.01f, Math.Abs(pitch)))
                {
                    if (mPausedAt < 0) mPlaying = false;
                }
                return mPlaying && mPausedAt < 0;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            mPlaying = true;
            mStart = Time.time;
            mPausedAt = -1;
        }
        public void Pause() { if (mPlaying && mPausedAt < 0) mPausedAt = Time.time; }
        public void UnPause()
        {
            if (mPausedAt < 0) return;
            mStart += Time.time - mPausedAt;
            mPausedAt = -1;
        }
        public void Stop() { mPlaying = false; mPausedAt = -1; }
    }

    // One device; records a silent clip whose length is the game time between Start and End.
    public static class Microphone
    {
        static AudioClip sClip;
        static bool sRecording, sLoop;
        static float sStart;
        static int sMaxSamples;

        public static string[] devices { get { return new[] { "Microphone" }; } }

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            sMaxSamples = lengthSec * frequency;
            sClip = AudioClip.Create("Microphone", sMaxSamples, 1, frequency, false);
            sRecording = true;
            sLoop = loop;
            sStart = Time.time;
            return sClip;
        }
        public static void End(string deviceName)
        {
            if (!sRecording) return;
            sRecording = false;
            sClip.SetSamples(Math.Min(Elapsed(), sMaxSamples));
        }
        public static bool IsRecording(string deviceName) { return sRecording; }
        public static int GetPosition(string deviceName)
        {
            if (!sRecording) return 0;
            int n = Elapsed();
            return sLoop && sMaxSamples > 0 ? n % sMaxSamples : Math.Min(n, sMaxSamples);
        }
        static int Elapsed() { return (int)((Time.time - sStart) * sClip.frequency); }
        internal static void Reset() { sClip = null; sRecording = false; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> mColors = new Dictionary<string, Color>();
        public int renderQueue = 2000;

        public Material(Material source)
        {
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (KeyValuePair<string, Color> kv in source.mColors) mColors[kv.Key] = kv.Value;
        }
        internal Material() { name = "Default-Material"; }

        public Color GetColor(string propertyName) { return mColors.TryGetValue(propertyName, out Color c) ? c : Color.white; }
        public void SetColor(string propertyName, Color color) { mColors[propertyName] = color; }
    }

    public class Renderer : Component
    {
        Material mShared = new Material();
        [NonSerialized] Material mInstance;
        public bool enabled = true;
        public int lightmapIndex = -1;
        public Vector4 lightmapScaleOffset = new Vector4(1, 1, 0, 0);

        public Material sharedMaterial { get { return mShared; } set { mShared = value; mInstance = null; } }
        // As in Unity, reading material gives this renderer its own copy of the shared material.
        public Material material
        {
            get { if (mInstance == null && mShared != null) mShared = mInstance = new Material(mShared); return mInstance; }
            set { mShared = mInstance = value; }
        }
        public Material[] materials
        {
            get { return new[] { material }; }
            // Only one material is held: assigning an array keeps just its first element, and
            // reading gives a one-element array, where Unity keeps one material per submesh.
            set { material = value != null && value.Length > 0 ? value[0] : null; }
        }
    }

    public class MeshRenderer : Renderer { }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
    }

    // Plays nothing; keeps its controller.
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;

        public void Play(string stateName) { }
        public void Play(string stateName, int layer) { }
        /// <summary>
        /// The returned info always has length 0, unlike Unity, which reports the length of the
        /// current state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
    }
}
