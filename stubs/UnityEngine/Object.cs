// Stand-in for Unity's UnityEngine object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and RectTransform, with Unity's lifecycle messages (Awake, OnEnable,
// Start, Update, LateUpdate, OnDisable, OnApplicationPause) found by name, Instantiate with
// references remapped into the clone, Destroy at the end of the frame and DestroyImmediate at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Objects count as null once destroyed, so == and the bool conversion treat a destroyed object
    /// as missing. A GameObject keeps its Transform as the first entry of its component list, and
    /// each Transform's parent and children, with EngineHost.roots holding the parentless objects,
    /// form the tree that Find and GetComponentsInChildren walk. SetActive and SetParent compare
    /// activeInHierarchy before and after the change and pass the difference to Lifecycle, which
    /// calls the messages by reflection, parents first on activation and children first on
    /// deactivation; AddComponent awakens a new component at once when its object is active. Cloner
    /// rebuilds a hierarchy, maps each original to its copy, then copies serialized fields through
    /// that map, so references inside the copied tree point at the copies.
    /// </summary>
    public class Object
    {
        string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && IsNull(this); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// The short type name is used, giving "Cube (GameObject)", where Unity prints the full
        /// name, "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject) return Cloner.CloneGameObject((GameObject)original);
            if (original is Component)
            {
                var c = (Component)original;
                var go = Cloner.CloneGameObject(c.gameObject);
                return go.components[c.gameObject.components.IndexOf(c)];
            }
            // An Object that is neither a GameObject nor a Component gets a shallow
            // MemberwiseClone here, so lists and other reference fields are shared with the
            // original; Unity makes a serialized copy with new lists.
            var copy = (Object)original.MemberwiseClone();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>Destroyed at the end of the frame, as Unity does.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null) EngineHost.destroyQueue.Add(obj);
        }

        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }

        /// <summary>
        /// Empty in this stub, so the call has no effect; in Unity it keeps the object alive when a
        /// new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var all = FindObjectsOfType(typeof(T));
            var r = new T[all.Length];
            for (int i = 0; i < all.Length; i++) r[i] = (T)all[i];
            return r;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var lst = new List<Object>();
            if (type.ContainsGenericParameters) return lst.ToArray();
            foreach (var go in EngineHost.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) lst.Add(go);
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c)) lst.Add(c);
            }
            return lst.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal List<Component> components = new List<Component>();
        internal bool m_Active = true;
        internal bool m_IsAssetRoot;
        /// <summary>
        /// Any string is accepted here, unlike Unity, where assigning a tag that is not defined in
        /// the tag manager throws.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.gameObject = this;
            components.Add(m_Transform);
            EngineHost.roots.Add(this);
            foreach (var t in types) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_Active; } }
        internal GameObject RootObject()
        {
            var t = m_Transform;
            while (t.m_Parent != null) t = t.m_Parent;
            return t.gameObject;
        }
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_Active) return false;
                var p = m_Transform.m_Parent;
                return p == null ? !m_IsAssetRoot : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = activeInHierarchy;
            m_Active = value;
            bool now = activeInHierarchy;
            if (!was && now) Lifecycle.Activate(this);
            else if (was && !now) Lifecycle.Deactivate(this, true);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return m_Transform;
            if (type == typeof(RectTransform) || typeof(EventSystems.UIBehaviour).IsAssignableFrom(type))
            {
                if (!(m_Transform is RectTransform)) m_Transform.SwapToRect();
                if (type == typeof(RectTransform)) return m_Transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy) Lifecycle.Awaken(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T) return (T)(object)c;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            foreach (var c in components) if (c is T) r.Add((T)(object)c);
            return r.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            Collect(this, r, includeInactive);
            return r.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> r, bool includeInactive)
        {
            if (!includeInactive && !go.m_Active) return;
            foreach (var c in go.components) if (c is T) r.Add((T)(object)c);
            foreach (var ch in go.m_Transform.children) Collect(ch.gameObject, r, includeInactive);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined just finds nothing and gives null in this stub, unlike
            // Unity, which throws.
            foreach (var go in EngineHost.SceneObjects())
                if (go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }

        public static GameObject Find(string name)
        {
            if (name.StartsWith("/"))
            {
                var t = Transform.FindFromRoots(name.Substring(1));
                return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
            }
            foreach (var go in EngineHost.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                var t = name.Contains("/") ? go.transform.Find(name) : (go.name == name ? go.transform : null);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        GameObject m_GameObject;
        public GameObject gameObject { get { return m_GameObject; } internal set { m_GameObject = value; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        // Engine components (Animator, ParticleSystem, ...) hook the lifecycle here.
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineUpdate(float dt) { }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (gameObject.activeInHierarchy && awoken)
                {
                    if (value) Lifecycle.Send(this, "OnEnable");
                    else Lifecycle.Send(this, "OnDisable");
                }
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; } }
        internal bool awoken, started;
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Advance();
            return co;
        }

        /// <summary>Stops a coroutine this behaviour started; null, or one started by another, is ignored.</summary>
        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null || routine.owner != this) return;
            routine.Stop();
        }

        /// <summary>Stops only coroutines started by method name; none are here.</summary>
        public void StopCoroutine(string methodName)
        {
            foreach (var co in coroutines.ToArray())
                if (co.methodName == methodName) co.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (var co in coroutines.ToArray()) co.Stop();
        }
    }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal List<Transform> children = new List<Transform>();
        Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }
        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 w = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_Parent == null ? w : m_Parent.TransformPoint(w);
        }
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            if (m_Parent != null) w = m_Parent.InverseTransformPoint(w);
            Vector3 p = Quaternion.Inverse(m_LocalRotation) * (w - m_LocalPosition);
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        /// <summary>Rotates by angle degrees around axis in local space.</summary>
        public void Rotate(Vector3 axis, float angle)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
        }
        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir);
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            if (m_Parent != null) m_Parent.children.Remove(this);
            else EngineHost.roots.Remove(gameObject);
            m_Parent = p;
            if (p != null) p.children.Add(this);
            else EngineHost.roots.Add(gameObject);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool now = gameObject.activeInHierarchy;
            if (!was && now) Lifecycle.Activate(gameObject);
            else if (was && !now) Lifecycle.Deactivate(gameObject);
        }

        /// <summary>Finds a descendant by relative path; a leading "/" starts at the scene roots. Finds inactive objects.</summary>
        public Transform Find(string path)
        {
            if (path.StartsWith("/")) return FindFromRoots(path.Substring(1));
            Transform cur = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var c in cur.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        internal static Transform FindFromRoots(string path)
        {
            int i = path.IndexOf('/');
            string first = i < 0 ? path : path.Substring(0, i);
            foreach (var go in EngineHost.roots.ToArray())
            {
                if (go.name != first || go.m_Destroyed) continue;
                var t = i < 0 ? go.transform : go.transform.Find(path.Substring(i + 1));
                if (t != null) return t;
            }
            return null;
        }

        internal void CopyFrom(Transform other)
        {
            m_LocalPosition = other.m_LocalPosition;
            m_LocalRotation = other.m_LocalRotation;
            m_LocalScale = other.m_LocalScale;
        }

        /// <summary>Adding a UI component replaces the Transform with a RectTransform, as Unity does.</summary>
        internal void SwapToRect()
        {
            var rt = new RectTransform();
            rt.gameObject = gameObject;
            rt.CopyFrom(this);
            rt.m_Parent = m_Parent;
            rt.children = children;
            foreach (var c in children) c.m_Parent = rt;
            if (m_Parent != null) m_Parent.children[m_Parent.children.IndexOf(this)] = rt;
            gameObject.components[gameObject.components.IndexOf(this)] = rt;
            gameObject.m_Transform = rt;
            m_Destroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        /// <summary>The rect in local space; anchors are taken as one point, so its size is sizeDelta.</summary>
        public Rect rect
        {
            get { return new Rect(-m_SizeDelta.x * m_Pivot.x, -m_SizeDelta.y * m_Pivot.y, m_SizeDelta.x, m_SizeDelta.y); }
        }
    }

    /// <summary>Unity's messages, called by name on the most derived type that declares them.</summary>
    internal static class Lifecycle
    {
        static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

        internal static MethodInfo Find(Type t, string method, int args)
        {
            string key = t.FullName + "|" + method + "|" + args;
            MethodInfo m;
            if (cache.TryGetValue(key, out m)) return m;
            for (var ty = t; ty != null && ty != typeof(MonoBehaviour); ty = ty.BaseType)
            {
                foreach (var mi in ty.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == method && mi.GetParameters().Length == args) { m = mi; break; }
                if (m != null) break;
            }
            cache[key] = m;
            return m;
        }

        internal static void Send(Component c, string method, params object[] args)
        {
            if (!(c is MonoBehaviour)) return;
            var m = Find(c.GetType(), method, args.Length);
            if (m == null) return;
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { EngineHost.ReportException(e.InnerException); }
        }

        internal static void Awaken(Component c)
        {
            var b = c as Behaviour;
            if (b != null)
            {
                if (b.awoken) return;
                b.awoken = true;
                Send(c, "Awake");
                if (b.enabled && c.gameObject.activeInHierarchy) Send(c, "OnEnable");
            }
            if (c.gameObject.activeInHierarchy) c.EngineEnable();
        }

        /// <summary>Awake (once) and OnEnable, parents before children.</summary>
        internal static void Activate(GameObject go)
        {
            if (!go.m_Active || go.m_Destroyed) return;
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                var b = c as Behaviour;
                if (b != null && !b.awoken) { Awaken(c); continue; }
                if (b != null && b.enabled) Send(c, "OnEnable");
                c.EngineEnable();
            }
            foreach (var ch in go.transform.children.ToArray()) Activate(ch.gameObject);
        }

        /// <summary>OnDisable, and the object's coroutines stop.</summary>
        internal static void Deactivate(GameObject go, bool root = false)
        {
            if (!go.m_Active && !root) return;
            foreach (var ch in go.transform.children.ToArray()) Deactivate(ch.gameObject);
            foreach (var c in go.components.ToArray())
            {
                var b = c as Behaviour;
                if (b != null && b.awoken && b.enabled) Send(c, "OnDisable");
                var mb = c as MonoBehaviour;
                if (mb != null) mb.StopAllCoroutines();
                c.EngineDisable();
            }
        }
    }

    /// <summary>Instantiate: public and [SerializeField] fields are copied, references into the hierarchy remapped.</summary>
    internal static class Cloner
    {
        internal static GameObject CloneGameObject(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var clone = CopyTree(original, null, map);
            clone.name = original.name + "(Clone)";
            foreach (var pair in map)
            {
                var src = pair.Key as Component;
                if (src == null || src is Transform) continue;
                CopyFields(src, pair.Value, src.GetType(), map);
            }
            if (clone.activeInHierarchy) Lifecycle.Activate(clone);
            return clone;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.tag = src.tag;
            go.m_Active = src.m_Active;
            if (src.transform is RectTransform) go.transform.SwapToRect();
            go.transform.CopyFrom(src.transform);
            if (src.transform is RectTransform)
                CopyFields(src.transform, go.transform, typeof(RectTransform), map);
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null)
            {
                EngineHost.roots.Remove(go);
                go.transform.m_Parent = parent;
                parent.children.Add(go.transform);
            }
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in src.transform.children) CopyTree(ch.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!Serializable(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsValueType) return t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false);
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType;
        }

        static object CopyValue(object v, Type t, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object)
            {
                Object mapped;
                return map.TryGetValue((Object)v, out mapped) ? mapped : v;
            }
            if (v is Array)
            {
                var a = (Array)v;
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map), i);
                return r;
            }
            if (v is IList && t.IsGenericType)
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) r.Add(CopyValue(item, t.GetGenericArguments()[0], map));
                return r;
            }
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            var copy = Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, copy, v.GetType(), map);
            return copy;
        }
    }
}
