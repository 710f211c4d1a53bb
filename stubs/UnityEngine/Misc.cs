// Part of the stand-in for the Unity engine: Application, Debug, PlayerPrefs, Input, Time, Screen, GUI, Camera, Physics, settings, attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using LitJson;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Mouse0 = 323, Mouse1 = 324 }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception inner) : base(message, inner) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        static LogCallback sHandler;
        static bool sInLog;
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// A fixed value: this stub always reports Android, unlike Unity, which reports the
        /// platform the player or editor actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// Both paths stay empty until the internal Reset sets them, unlike Unity, which supplies
        /// platform paths at startup; while persistentDataPath is empty, PlayerPrefs.Save writes
        /// nothing.
        /// </summary>
        public static string persistentDataPath { get; private set; } = "";
        public static string dataPath { get; private set; } = "";

        /// <summary>
        /// Only logs a line, unlike Unity, where Quit closes a built player.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); }
        public static void RegisterLogCallback(LogCallback handler) { sHandler = handler; }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (sInLog) return;
            sInLog = true;
            try
            {
                sHandler?.Invoke(condition, stackTrace, type);
                logMessageReceived?.Invoke(condition, stackTrace, type);
            }
            finally { sInLog = false; }
        }

        internal static void Reset(string persistent, string data)
        {
            persistentDataPath = Path.GetFullPath(persistent);
            dataPath = Path.GetFullPath(data);
            Directory.CreateDirectory(persistentDataPath);
            Directory.CreateDirectory(dataPath);
            sHandler = null;
            logMessageReceived = null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message, ""); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }
        public static void LogError(object message) { Write(LogType.Error, message, ""); }
        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        static void Write(LogType type, object message, string stack)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text + (stack.Length > 0 ? "\n" + stack : ""));
            Application.RaiseLog(text, stack, type);
        }
    }

    // Kept in persistentDataPath/PlayerPrefs.json, written on every change.
    public static class PlayerPrefs
    {
        /// <summary>
        /// Each value is stored with a one-letter type tag, so a key set with SetString reads back
        /// through GetInt as the default. Unity keeps these in a platform store such as the
        /// registry or a plist, not in a JSON file.
        /// </summary>
        static Dictionary<string, string> sValues = new Dictionary<string, string>();
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        public static void SetString(string key, string value) { Set(key, "s:" + value); }
        public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture)); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { string v = Get(key, 'i'); return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { string v = Get(key, 'f'); return v != null ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static bool HasKey(string key) { return sValues.ContainsKey(key); }
        public static void DeleteKey(string key) { sValues.Remove(key); Save(); }
        public static void DeleteAll() { sValues.Clear(); Save(); }

        public static void Save()
        {
            if (Application.persistentDataPath.Length > 0) File.WriteAllText(FilePath, JsonMapper.ToJson(sValues));
        }

        static void Set(string key, string typed) { sValues[key] = typed; Save(); }
        static string Get(string key, char type)
        {
            return sValues.TryGetValue(key, out string v) && v[0] == type ? v.Substring(2) : null;
        }

        internal static void Load()
        {
            sValues = File.Exists(FilePath) ? JsonMapper.ToObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
        }
    }

    // Tests set mousePosition and press buttons or keys; a press is seen during the next frame only.
    public static class Input
    {
        static readonly HashSet<int> sMouseDown = new HashSet<int>();
        static readonly HashSet<KeyCode> sKeyDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }
        public static bool GetMouseButtonDown(int button) { return sMouseDown.Contains(button); }
        public static bool GetKeyDown(KeyCode key) { return sKeyDown.Contains(key); }
        public static void PressMouseButton(int button) { sMouseDown.Add(button); }
        public static void PressKey(KeyCode key) { sKeyDown.Add(key); }

        internal static void EndFrame() { sMouseDown.Clear(); sKeyDown.Clear(); }
        internal static void Reset() { EndFrame(); mousePosition = Vector3.zero; }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt) { deltaTime = dt; time += dt; frameCount++; }
        internal static void Reset() { time = deltaTime = 0; frameCount = 0; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080, unlike Unity, which reports the actual window or screen
        /// resolution.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public class GUIStyle { public int fontSize; }
    public sealed class GUISkin : Object
    {
        public GUIStyle button = new GUIStyle();
        public GUIStyle label = new GUIStyle();
    }
    // Nothing is drawn and no button is ever pressed.
    public class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();
        public static bool Button(Rect position, string text) { return false; }
    }

    // Screen coordinates are world x/y: a screen point's ray runs along +z from the camera's depth.
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject g in World.Objects)
                {
                    if (g.tag != "MainCamera" || !g.activeInHierarchy) continue;
                    Camera c = g.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(new Vector3(position.x, position.y, transform.position.z), Vector3.forward); }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        internal virtual Vector3 Center { get { return Vector3.zero; } }
        internal virtual Vector3 Size { get { return Vector3.one; } }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override Vector3 Center { get { return center; } }
        internal override Vector3 Size { get { return size; } }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    // A ray hits the nearest enabled collider box (position + centre, size times scale) on an active object.
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }
        /// <summary>
        /// Unlike Unity, boxes are treated as axis-aligned, so an object's rotation is ignored, and
        /// no layer mask exists, so even the Ignore Raycast layer is hit. Slab starts t0 at 0, so a
        /// ray starting inside a box hits it at distance 0, whereas Unity does not detect a
        /// collider that the ray's origin lies inside.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            bool any = false;
            foreach (GameObject g in World.Objects.ToArray())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Collider c in g.GetComponents<Collider>())
                {
                    if (!c.enabled) continue;
                    Vector3 s = g.transform.lossyScale;
                    Vector3 center = g.transform.position + Vector3.Scale(s, c.Center);
                    Vector3 size = Vector3.Scale(s, c.Size);
                    Vector3 half = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) / 2;
                    if (Slab(ray, center - half, center + half, out float t) && t <= best)
                    {
                        best = t;
                        any = true;
                        hitInfo = new RaycastHit { collider = c, distance = t, point = ray.origin + ray.direction * t };
                    }
                }
            }
            return any;
        }

        static bool Slab(Ray r, Vector3 min, Vector3 max, out float t)
        {
            float[] o = { r.origin.x, r.origin.y, r.origin.z }, d = { r.direction.x, r.direction.y, r.direction.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            float t0 = 0, t1 = float.MaxValue;
            t = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float a = (lo[i] - o[i]) / d[i], b = (hi[i] - o[i]) / d[i];
                t0 = Math.Max(t0, Math.Min(a, b));
                t1 = Math.Min(t1, Math.Max(a, b));
                if (t0 > t1) return false;
            }
            t = t0;
            return true;
        }
    }

    public sealed class RenderSettings
    {
        public static bool fog;
        public static Color fogColor, ambientLight;
        public static float fogDensity, fogStartDistance, fogEndDistance, flareStrength, haloStrength, flareFadeSpeed;
    }

    public sealed class LightmapData { public Texture2D lightmapFar, lightmapNear; }
    public sealed class LightmapSettings
    {
        public static LightmapData[] lightmaps = new LightmapData[0];
    }

    // Remembers which url and version LoadFromCacheOrDownload fetched.
    public static class Caching
    {
        static readonly HashSet<string> sCached = new HashSet<string>();
        public static bool ready { get { return true; } }
        public static bool CleanCache() { sCached.Clear(); return true; }
        public static bool IsVersionCached(string url, int version) { return sCached.Contains(url + "#" + version); }
        internal static void Remember(string url, int version) { sCached.Add(url + "#" + version); }
    }
}
