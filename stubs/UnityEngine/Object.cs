// Part of the stand-in for the Unity engine: Object, GameObject, Component, Behaviour, Transform, RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool mDestroyed;
        string mName = "";

        public virtual string name { get { return mName; } set { mName = value ?? ""; } }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && mDestroyed); }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a)) return IsNull(b);
            return !IsNull(b) && ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static Object Instantiate(Object original) { return Instantiate(original, null, false); }
        public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                return Cloner.CloneHierarchy(original, parent, instantiateInWorldSpace);
            }
            // Objects that are neither GameObjects nor components get a shallow memberwise copy
            // here, so reference-type fields such as arrays and lists stay shared with the
            // original. Unity copies their serialized data instead.
            Object copy = (Object)original.MemberwiseClone();
            copy.name = original.name + "(Clone)";
            return copy;
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) World.ScheduleDestroy(obj, t); }

        /// <summary>
        /// Here a component or child object marks its root as kept across scene loads, whereas
        /// Unity only logs a warning and keeps nothing when the target is not a root object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.mDontDestroy = true;
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> mComponents = new List<Component>();
        [NonSerialized] internal bool mActiveSelf = true;
        [NonSerialized] internal bool mDontDestroy;
        [NonSerialized] internal bool mIsAsset;
        public int layer;
        /// <summary>
        /// Any string can be assigned as a tag in this stub, while Unity throws a UnityException
        /// when the tag is not defined in the tag manager.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, null) { }
        public GameObject(string name, params Type[] components) : this(name, false, components) { }

        internal GameObject(string name, bool isAsset, Type[] components)
        {
            this.name = name;
            mIsAsset = isAsset;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Transform t = rect ? new RectTransform() : new Transform();
            t.mGameObject = this;
            mComponents.Add(t);
            if (!isAsset) World.Objects.Add(this);
            if (components != null)
            {
                foreach (Type c in components) { if (!typeof(Transform).IsAssignableFrom(c)) AddComponent(c); }
            }
        }

        // Used by the cloner: no components, not registered yet.
        internal GameObject(bool bare) { }

        public Transform transform { get { return (Transform)mComponents[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (mDestroyed || !mActiveSelf) return false;
                Transform p = transform.mParent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value) return;
            bool was = activeInHierarchy;
            mActiveSelf = value;
            if (was != activeInHierarchy) World.ActivationChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transform is RectTransform)) ReplaceTransform(new RectTransform());
                return transform;
            }
            if (typeof(EventSystems.UIBehaviour).IsAssignableFrom(componentType) && !(transform is RectTransform)) ReplaceTransform(new RectTransform());
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.mGameObject = this;
            Cloner.InitSerializedFields(c);
            mComponents.Add(c);
            if (!mIsAsset) World.ComponentAdded(c);
            return c;
        }

        void ReplaceTransform(Transform n)
        {
            Transform old = transform;
            n.mGameObject = this;
            n.mLocalPosition = old.mLocalPosition;
            n.mLocalEuler = old.mLocalEuler;
            n.mLocalScale = old.mLocalScale;
            n.mParent = old.mParent;
            n.mChildren = old.mChildren;
            foreach (Transform c in n.mChildren) c.mParent = n;
            if (old.mParent != null) old.mParent.mChildren[old.mParent.mChildren.IndexOf(old)] = n;
            mComponents[0] = n;
            old.mDestroyed = true;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents) { if (type.IsInstanceOfType(c) && !c.mDestroyed) return c; }
            return null;
        }
        public T[] GetComponents<T>()
        {
            List<T> l = new List<T>();
            foreach (Component c in mComponents) { if (c is T t && !c.mDestroyed) l.Add(t); }
            return l.ToArray();
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> l = new List<T>();
            Collect(this, includeInactive, l);
            return l.ToArray();
        }
        static void Collect<T>(GameObject g, bool includeInactive, List<T> l)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            foreach (Component c in g.mComponents) { if (c is T t && !c.mDestroyed) l.Add(t); }
            foreach (Transform ch in g.transform.mChildren.ToArray()) Collect(ch.gameObject, includeInactive, l);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in mComponents.ToArray())
                {
                    if (c is MonoBehaviour mb && !c.mDestroyed && World.InvokeByName(mb, methodName, value)) received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject g in World.Objects.ToArray())
            {
                if (g.mDestroyed || g.transform.mParent != null) continue;
                GameObject hit = parts.Length > 1 || name.StartsWith("/") ? FindPath(g, parts) : FindByName(g, name);
                if (hit != null) return hit;
            }
            return null;
        }
        static GameObject FindPath(GameObject root, string[] parts)
        {
            if (root.name != parts[0]) return null;
            Transform t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
            return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
        }
        static GameObject FindByName(GameObject g, string name)
        {
            if (!g.mActiveSelf) return null;
            if (g.name == name) return g;
            foreach (Transform c in g.transform.mChildren)
            {
                GameObject hit = FindByName(c.gameObject, name);
                if (hit != null) return hit;
            }
            return null;
        }

        /// <summary>
        /// Every primitive gets a MeshRenderer and a BoxCollider and no MeshFilter or mesh. Unity
        /// instead adds a MeshFilter with the matching mesh and a collider fitting the shape, such
        /// as a SphereCollider for a sphere.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject g = new GameObject(type.ToString());
            g.AddComponent<MeshRenderer>();
            g.AddComponent<BoxCollider>();
            return g;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject mGameObject;

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.transform; } }
        public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
        public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }

        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
        public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return mGameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { mGameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { mGameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { mGameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { mGameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && !mDestroyed && mGameObject != null && !mGameObject.mIsAsset && mGameObject.activeInHierarchy)
                {
                    if (value) World.Enable(mb); else World.Disable(mb);
                }
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && !mDestroyed && mGameObject.activeInHierarchy; } }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform mParent;
        [NonSerialized] internal List<Transform> mChildren = new List<Transform>();
        internal Vector3 mLocalPosition;
        internal Vector3 mLocalEuler;
        internal Vector3 mLocalScale = Vector3.one;

        // The stand-in composes positions with parent positions and scales only; rotations are kept but not applied.
        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
        public Vector3 localEulerAngles { get { return mLocalEuler; } set { mLocalEuler = value; } }
        public Vector3 eulerAngles
        {
            get { return mParent == null ? mLocalEuler : mParent.eulerAngles + mLocalEuler; }
            set { mLocalEuler = mParent == null ? value : value - mParent.eulerAngles; }
        }
        public Vector3 lossyScale { get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }
        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.position + Vector3.Scale(mParent.lossyScale, mLocalPosition); }
            set { mLocalPosition = mParent == null ? value : Divide(value - mParent.position, mParent.lossyScale, mLocalPosition); }
        }
        static Vector3 Divide(Vector3 v, Vector3 s, Vector3 keep)
        {
            return new Vector3(s.x != 0 ? v.x / s.x : keep.x, s.y != 0 ? v.y / s.y : keep.y, s.z != 0 ? v.z / s.z : keep.z);
        }

        public void Translate(Vector3 translation) { position += translation; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

        public Transform parent { get { return mParent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.mParent != null) t = t.mParent; return t; } }
        public int childCount { get { return mChildren.Count; } }
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= mChildren.Count) throw new UnityException("Transform child out of bounds");
            return mChildren[index];
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == mParent) return;
            for (Transform t = p; t != null; t = t.mParent)
            {
                if (t == this) { Debug.LogError("Cannot make a transform its own ancestor"); return; }
            }
            GameObject go = gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale, euler = eulerAngles;
            mParent?.mChildren.Remove(this);
            mParent = p;
            p?.mChildren.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                mLocalScale = p == null ? scale : Divide(scale, p.lossyScale, mLocalScale);
                eulerAngles = euler;
            }
            if (wasActive != go.activeInHierarchy) World.ActivationChanged(go, !wasActive);
        }

        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.mChildren) { if (c.name == part) { next = c; break; } }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string name) { return Find(name); }

        public int GetSiblingIndex() { return mParent == null ? 0 : mParent.mChildren.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            if (mParent == null) return;
            List<Transform> l = mParent.mChildren;
            l.Remove(this);
            l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
        }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < mChildren.Count; i++) yield return mChildren[i];
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        // anchoredPosition is taken as the local position (anchors at the parent's centre).
        public Vector2 anchoredPosition
        {
            get { return new Vector2(mLocalPosition.x, mLocalPosition.y); }
            set { mLocalPosition = new Vector3(value.x, value.y, mLocalPosition.z); }
        }
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                if (mParent is RectTransform p)
                {
                    Rect pr = p.rect;
                    size += new Vector2(pr.width * (anchorMax.x - anchorMin.x), pr.height * (anchorMax.y - anchorMin.y));
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }    }
}
