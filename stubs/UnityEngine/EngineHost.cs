// Part of the stand-in for the Unity engine: the world, the frame driver (EngineHost) and Instantiate's copier.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static void Reset(string persistentDataPath, string dataPath)
        {
            World.Clear();
            Time.Reset();
            SceneManager.Reset();
            Application.Reset(persistentDataPath, dataPath);
            PlayerPrefs.Load();
            Input.Reset();
            Microphone.Reset();
            Caching.CleanCache();
        }

        public static void Step(float deltaTime = 0.02f) { World.Step(deltaTime); }

        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (int i = 0; i < frames; i++) World.Step(deltaTime);
        }

        public static bool RunUntil(Func<bool> condition, float realSeconds = 10f, float deltaTime = 0.02f)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.Elapsed.TotalSeconds > realSeconds) return false;
                World.Step(deltaTime);
                Thread.Sleep(3);
            }
            return true;
        }

        public static string MapUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return url;
            if (!url.Contains("://")) url = "http://" + url;
            string server = Environment.GetEnvironmentVariable("WOLFKILL_SERVER");
            if (string.IsNullOrEmpty(server)) return url;
            int s = server.IndexOf("://", StringComparison.Ordinal);
            if (s >= 0) server = server.Substring(s + 3);
            server = server.TrimEnd('/');
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri u)) return url;
            if (u.Scheme == "http" || u.Scheme == "https") return "http://" + server + u.PathAndQuery;
            if (u.Scheme == "ws" || u.Scheme == "wss") return "ws://" + server + u.PathAndQuery;
            return url;
        }
    }

    internal static class World
    {
        internal class PendingInvoke { public MonoBehaviour owner; public string method; public float due; public int frame = Time.frameCount; }
        class PendingDestroy { public Object obj; public float due; }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> Invokes = new List<PendingInvoke>();
        internal static readonly List<Action> NextFrame = new List<Action>();
        static readonly List<PendingDestroy> sDestroys = new List<PendingDestroy>();
        static readonly Dictionary<(Type, string), MethodInfo> sMessages = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static void Clear()
        {
            foreach (GameObject g in Objects.ToArray())
            {
                if (!g.mDestroyed && g.transform.mParent == null) DestroyNow(g);
            }
            Objects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            NextFrame.Clear();
            sDestroys.Clear();
        }

        // A parameterless message method (Awake, Update, ...) declared anywhere in the class chain.
        static MethodInfo Message(Type type, string name)
        {
            if (sMessages.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo c in t.GetMethods(All))
                {
                    if (c.Name == name && c.GetParameters().Length == 0 && !c.IsGenericMethodDefinition) { m = c; break; }
                }
            }
            sMessages[(type, name)] = m;
            return m;
        }

        internal static object Call(MonoBehaviour b, string name)
        {
            MethodInfo m = Message(b.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        // A method taking no argument or one argument that accepts value.
        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            MethodInfo none = null;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(All))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] p = m.GetParameters();
                    if (p.Length == 1 && (value == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(value))) return m;
                    if (p.Length == 0 && none == null) none = m;
                }
            }
            return none;
        }

        internal static bool InvokeByName(MonoBehaviour b, string name, object value)
        {
            MethodInfo m = FindMethod(b.GetType(), name, value);
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
            try
            {
                object r = m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (r is IEnumerator e && b.isActiveAndEnabled) b.StartCoroutine(e);
            }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            Behaviours.Add(mb);
            if (c.gameObject.activeInHierarchy) Enable(mb);
        }

        internal static void Enable(MonoBehaviour mb)
        {
            if (!mb.mAwoken)
            {
                mb.mAwoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.mOnEnabled && !mb.mDestroyed && mb.gameObject.activeInHierarchy)
            {
                mb.mOnEnabled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.mOnEnabled) return;
            mb.mOnEnabled = false;
            Call(mb, "OnDisable");
        }

        internal static void ActivationChanged(GameObject g, bool active)
        {
            if (g.mIsAsset) return;
            foreach (Component c in g.mComponents.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.mDestroyed) continue;
                if (active) { Enable(mb); continue; }
                Disable(mb);
                foreach (Coroutine co in Coroutines) { if (co.owner == mb) co.done = true; }
            }
            foreach (Transform t in g.transform.mChildren.ToArray())
            {
                if (t.gameObject.mActiveSelf) ActivationChanged(t.gameObject, active);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            sDestroys.Add(new PendingDestroy { obj = obj, due = Time.time + delay });
        }

        internal static void DestroyNow(Object o)
        {
            if (o.mDestroyed) return;
            if (o is GameObject g)
            {
                List<GameObject> tree = new List<GameObject>();
                Collect(g, tree);
                foreach (GameObject x in tree) foreach (Component c in x.mComponents.ToArray()) { if (c is MonoBehaviour mb) Disable(mb); }
                foreach (GameObject x in tree) foreach (Component c in x.mComponents.ToArray()) { if (c is MonoBehaviour mb && mb.mAwoken) Call(mb, "OnDestroy"); }
                g.transform.mParent?.mChildren.Remove(g.transform);
                foreach (GameObject x in tree)
                {
                    x.mDestroyed = true;
                    foreach (Component c in x.mComponents) { c.mDestroyed = true; if (c is MonoBehaviour mb) Behaviours.Remove(mb); }
                    Objects.Remove(x);
                }
            }
            else if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    if (mb.mAwoken) Call(mb, "OnDestroy");
                    Behaviours.Remove(mb);
                }
                c.gameObject.mComponents.Remove(c);
                c.mDestroyed = true;
            }
            else
            {
                o.mDestroyed = true;
            }
        }

        static void Collect(GameObject g, List<GameObject> l)
        {
            l.Add(g);
            foreach (Transform t in g.transform.mChildren) Collect(t.gameObject, l);
        }

        internal static void Step(float dt)
        {
            // A Destroy asked for between steps (a test's click) belongs to the frame that ended; it is done before the next Update.
            RunDestroys();
            Time.Advance(dt);
            Action[] next = NextFrame.ToArray();
            NextFrame.Clear();
            foreach (Action a in next)
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb.mStarted || !mb.mOnEnabled || mb.mDestroyed) continue;
                mb.mStarted = true;
                if (Call(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
            }
            // FixedUpdate runs exactly once per Step whatever deltaTime is, whereas Unity runs it
            // zero or more times per frame on its own fixed timestep.
            Dispatch("FixedUpdate");
            Resume(c => c.waitFor is WaitForFixedUpdate);
            Dispatch("Update");
            Resume(c => c.ReadyInUpdate());
            RunInvokes();
            Dispatch("LateUpdate");
            Dispatch("OnGUI");
            Resume(c => c.waitFor is WaitForEndOfFrame);
            RunDestroys();
            Input.EndFrame();
            SceneManager.LoadPending();
            Coroutines.RemoveAll(c => c.Dead);
        }

        static void RunDestroys()
        {
            foreach (PendingDestroy d in sDestroys.ToArray())
            {
                if (d.due > Time.time) continue;
                sDestroys.Remove(d);
                DestroyNow(d.obj);
            }
        }

        static void Dispatch(string message)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb.mStarted && mb.mOnEnabled && !mb.mDestroyed) Call(mb, message);
            }
        }

        static void Resume(Predicate<Coroutine> ready)
        {
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (!c.Dead && ready(c)) c.Advance();
            }
        }

        static void RunInvokes()
        {
            foreach (PendingInvoke i in Invokes.ToArray())
            {
                if (i.due > Time.time || i.frame >= Time.frameCount) continue;
                Invokes.Remove(i);
                if (i.owner.mDestroyed) continue;
                if (!InvokeByName(i.owner, i.method, null))
                {
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                }
            }
        }

        // Scene change: everything not kept by DontDestroyOnLoad goes.
        internal static void DestroyScene()
        {
            foreach (GameObject g in Objects.ToArray())
            {
                if (!g.mDestroyed && g.transform.mParent == null && !g.mDontDestroy) DestroyNow(g);
            }
            // All timed Destroy calls still waiting are dropped here, including ones aimed at
            // objects kept by DontDestroyOnLoad, which Unity would still destroy when their delay
            // ran out.
            sDestroys.Clear();
        }
    }

    // Instantiate's deep copy and the serializer's field initialisation, by reflection.
    internal static class Cloner
    {
        static readonly Assembly sEngine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();

        // Fields Unity would serialize: public or [SerializeField], not [NonSerialized]; engine types keep all their state.
        internal static FieldInfo[] Fields(Type type)
        {
            if (sFields.TryGetValue(type, out FieldInfo[] r)) return r;
            List<FieldInfo> l = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (t.Assembly == sEngine || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) l.Add(f);
                }
            }
            return sFields[type] = l.ToArray();
        }

        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != sEngine
                && (t.Namespace == null || !t.Namespace.StartsWith("System")) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        // As Unity's serializer: null serialized fields of [Serializable] class, List or array type get an empty value.
        internal static void InitSerializedFields(object o, bool strings = true, int depth = 0)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                if (f.DeclaringType.Assembly == sEngine) continue;
                Type t = f.FieldType;
                object v = f.GetValue(o);
                if (v == null)
                {
                    if (IsList(t)) v = Activator.CreateInstance(t);
                    else if (t.IsArray && t.GetArrayRank() == 1) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t == typeof(string) && strings) v = "";
                    else if (IsSerializableClass(t)) v = Activator.CreateInstance(t, true);
                    if (v != null) f.SetValue(o, v);
                }
                if (v != null && IsSerializableClass(v.GetType())) InitSerializedFields(v, strings, depth + 1);
            }
        }

        internal static Object CloneHierarchy(Object original, Transform parent, bool worldStays)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            GameObject root = Shell(src, map, pairs);
            root.name = src.name + "(Clone)";
            foreach ((Component s, Component d) in pairs) CopyFields(s, d, map, 0);
            Register(root);
            if (parent != null)
            {
                Vector3 pos = src.transform.position, scale = src.transform.lossyScale;
                root.transform.mParent = parent;
                parent.mChildren.Add(root.transform);
                if (worldStays)
                {
                    root.transform.position = pos;
                    Vector3 ps = parent.lossyScale;
                    root.transform.mLocalScale = new Vector3(ps.x != 0 ? scale.x / ps.x : 1, ps.y != 0 ? scale.y / ps.y : 1, ps.z != 0 ? scale.z / ps.z : 1);
                }
            }
            if (root.activeInHierarchy) World.ActivationChanged(root, true);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject Shell(GameObject s, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            GameObject g = new GameObject(true) { name = s.name, layer = s.layer, tag = s.tag, mActiveSelf = s.mActiveSelf };
            map[s] = g;
            foreach (Component c in s.mComponents)
            {
                if (c.mDestroyed) continue;
                Component d = (Component)Activator.CreateInstance(c.GetType(), true);
                d.mGameObject = g;
                g.mComponents.Add(d);
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (Transform ch in s.transform.mChildren)
            {
                if (ch.mDestroyed) continue;
                GameObject cg = Shell(ch.gameObject, map, pairs);
                cg.transform.mParent = g.transform;
                g.transform.mChildren.Add(cg.transform);
            }
            return g;
        }

        static void Register(GameObject g)
        {
            World.Objects.Add(g);
            foreach (Component c in g.mComponents) { if (c is MonoBehaviour mb) World.Behaviours.Add(mb); }
            foreach (Transform t in g.transform.mChildren) Register(t.gameObject);
        }

        static void CopyFields(object s, object d, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Fields(s.GetType())) f.SetValue(d, CopyValue(f.GetValue(s), map, depth));
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            // The copy gets a new, empty event of the same type, whereas Unity's Instantiate
            // carries over the persistent listeners serialized on the original.
            if (v is UnityEventBase) return Activator.CreateInstance(v.GetType(), true);
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 7) return v;
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                Array a = (Array)v;
                if (t.GetElementType().IsPrimitive) return a.Clone();
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (IsList(t))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) n.Add(CopyValue(x, map, depth + 1));
                return n;
            }
            if (IsSerializableClass(t))
            {
                object n = Activator.CreateInstance(t, true);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            // A value of a type Unity does not serialize, such as a Dictionary in a public field,
            // ends up shared by reference with the original here; Unity's Instantiate would leave
            // that field as the copy's own constructor and field initializers set it.
            return v;
        }
    }
}
