// Part of the stand-in for the Unity engine: SceneManager, JsonUtility and the Android bridge with the app's billing side.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using LitJson;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    // LoadScene takes effect at the end of the current frame; sceneLoaded lets the host build the new scene's objects.
    public static class SceneManager
    {
        static Scene sActive;
        static Scene? sPending;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return sActive; }
        public static void LoadScene(int sceneBuildIndex) { sPending = new Scene { buildIndex = sceneBuildIndex, name = sceneBuildIndex.ToString() }; }
        public static void LoadScene(string sceneName)
        {
            sPending = new Scene { buildIndex = int.TryParse(sceneName, out int i) ? i : -1, name = sceneName };
        }

        internal static void LoadPending()
        {
            if (sPending == null) return;
            Scene s = sPending.Value;
            sPending = null;
            World.DestroyScene();
            sActive = s;
            try { sceneLoaded?.Invoke(s, LoadSceneMode.Single); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Reset()
        {
            sActive = new Scene { buildIndex = 0, name = "0" };
            sPending = null;
            sceneLoaded = null;
        }
    }
}

namespace UnityEngine
{
    // Public fields (and [SerializeField] ones) by name; unknown keys ignored; nested [Serializable] classes, arrays, List<T>.
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            JsonData d;
            try { d = JsonMapper.ToObject(json); }
            catch (Exception e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            if (d == null || !d.IsObject) throw new ArgumentException("JSON must represent an object type.");
            return ReadObject(d, type, 0);
        }

        static object ReadObject(JsonData d, Type t, int depth)
        {
            object o = t.IsValueType ? Activator.CreateInstance(t) : Activator.CreateInstance(t, true);
            if (d != null && d.IsObject && depth < 8)
            {
                foreach (FieldInfo f in Cloner.Fields(t))
                {
                    if (!d.Keys.Contains(f.Name)) continue;
                    if (Read(d[f.Name], f.FieldType, depth, out object v)) f.SetValue(o, v);
                }
            }
            if (!t.IsValueType) Cloner.InitSerializedFields(o, false);
            return o;
        }

        static bool Read(JsonData d, Type t, int depth, out object v)
        {
            v = null;
            if (t == typeof(string))
            {
                if (d == null || d.IsObject || d.IsArray) return d == null;
                v = d.IsString ? (string)d : d.IsBoolean ? ((bool)d ? "true" : "false") : d.ToString();
                return true;
            }
            if (t == typeof(bool))
            {
                if (d != null && d.IsBoolean) v = (bool)d;
                else if (d != null && d.IsString && bool.TryParse((string)d, out bool b)) v = b;
                return v != null;
            }
            if (t.IsPrimitive || t == typeof(decimal) || t.IsEnum)
            {
                double n;
                if (d == null) return false;
                if (d.IsInt) n = (int)d;
                else if (d.IsLong) n = (long)d;
                else if (d.IsDouble) n = (double)d;
                else if (!(d.IsString && double.TryParse((string)d, NumberStyles.Float, CultureInfo.InvariantCulture, out n))) return false;
                v = t.IsEnum ? Enum.ToObject(t, (long)n) : Convert.ChangeType(t == typeof(float) || t == typeof(double) ? n : Math.Truncate(n), t, CultureInfo.InvariantCulture);
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t)) return false;
            Type elem = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (elem != null)
            {
                if (d == null || !d.IsArray) return false;
                IList l = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elem));
                for (int i = 0; i < d.Count; i++) l.Add(Read(d[i], elem, depth + 1, out object e) ? e : Default(elem));
                if (!t.IsArray) { v = l; return true; }
                Array a = Array.CreateInstance(elem, l.Count);
                l.CopyTo(a, 0);
                v = a;
                return true;
            }
            if (Cloner.IsSerializableClass(t) || (t.IsValueType && !t.IsPrimitive))
            {
                v = ReadObject(d, t, depth + 1);
                return true;
            }
            return false;
        }

        static object Default(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : null; }
    }

    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    // "com.rect.avatar.MainActivity" (and UnityPlayer) give the app's activity; its startPay is the billing stand-in.
    public class AndroidJavaObject : IDisposable
    {
        const string Activity = "com.rect.avatar.MainActivity";
        readonly string mClass;

        /// <summary>
        /// Only the activity class and UnityPlayer can be built in this stub, and any other name
        /// throws ClassNotFoundException, whereas Unity on Android creates any Java class the app
        /// contains.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            if (className != Activity && className != "com.unity3d.player.UnityPlayer")
            {
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            }
            mClass = className;
        }

        public void Call(string methodName, params object[] args) { Call<object>(methodName, args); }
        /// <summary>
        /// Only startPay with exactly one argument is answered here: it queues the billing reply
        /// and returns default(T). Every other method throws NoSuchMethodError, unlike Unity, which
        /// calls the named Java method.
        /// </summary>
        public T Call<T>(string methodName, params object[] args)
        {
            if (methodName == "startPay" && args.Length == 1)
            {
                AndroidBilling.StartPay(Convert.ToString(args[0], CultureInfo.InvariantCulture));
                return default(T);
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: " + methodName);
        }
        /// <summary>
        /// CallStatic ignores its arguments and reads a static field of the same name, so only
        /// currentActivity works, while Unity calls a static Java method.
        /// </summary>
        public T CallStatic<T>(string methodName, params object[] args) { return GetStatic<T>(methodName); }
        public T GetStatic<T>(string fieldName)
        {
            if (fieldName == "currentActivity") return (T)(object)new AndroidJavaObject(Activity);
            throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName);
        }
        /// <summary>
        /// Dispose does nothing in this stub, while Unity releases the Java object reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    // Billing answers unpaid, on the next frame, by calling orderBack(result) on every live component that has it.
    // Only the server stand-in's in-process Paid, called by a test, credits a purchase.
    internal static class AndroidBilling
    {
        internal static void StartPay(string transid)
        {
            string result = "{\"result\":\"unpaid\",\"transid\":\"" + transid.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
            World.NextFrame.Add(() =>
            {
                foreach (MonoBehaviour mb in World.Behaviours.ToArray())
                {
                    MethodInfo m = mb.GetType().GetMethod("orderBack", BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(string) }, null);
                    if (m != null && !mb.mDestroyed) World.InvokeByName(mb, "orderBack", result);
                }
            });
        }
    }
}
