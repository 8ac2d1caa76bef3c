// Stand-in for the Unity engine core (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, ScriptableObject): real hierarchy, active state, components, cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int s_NextId;
        int m_Id = ++s_NextId;
        string m_Name = "";
        internal bool m_Destroyed;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string v) => m_Name = v ?? "";
        public int GetInstanceID() => m_Id;
        internal Object ShallowCopy()
        {
            var o = (Object)MemberwiseClone();
            o.m_Id = ++s_NextId;
            return o;
        }
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => m_Id;

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            return la && lb ? ReferenceEquals(a, b) : la == lb;
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, true, false, default, default);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, false, default, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, true, true, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            EngineLoop.QueueDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!Alive(go)) return;
            GameObject root = go.transform.root.gameObject;
            if (root.m_Asset) return;
            root.m_Scene = EngineLoop.DontDestroyHandle;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in EngineLoop.FindAll(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal readonly Transform m_Transform;
        internal bool m_Active = true;
        internal bool m_Placeholder, m_Asset, m_FromFile, m_Copy;
        internal int m_Scene;
        internal int m_PhDepth;
        internal List<Component> m_PhChain;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            m_Transform = new Transform { m_GameObject = this };
            m_Components.Add(m_Transform);
            if (register) EngineLoop.AddRoot(this, EngineLoop.CurrentSceneHandle);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public int layer { get; set; }
        public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
        public bool CompareTag(string tag) => m_Tag == tag;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                Transform t = m_Transform;
                for (; ; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_Active) return false;
                    if (t.m_Parent == null) return !t.m_GameObject.m_Asset;
                }
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            m_Active = value;
            if (was != activeInHierarchy) EngineLoop.ActivationChanged(this, !was);
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject root in EngineLoop.Roots())
            {
                GameObject hit = name.StartsWith("/") || slash >= 0 ? (root.name == first && root.activeInHierarchy ? root : null) : FindActive(root, first);
                if (hit == null) continue;
                if (slash < 0) return hit;
                Transform t = hit.m_Transform.Find(path.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            if (slash >= 0 && !name.StartsWith("/"))
                foreach (GameObject root in EngineLoop.Roots())
                    foreach (GameObject g in Walk(root))
                        if (g.name == first && g.activeInHierarchy)
                        {
                            Transform t = g.m_Transform.Find(path.Substring(slash + 1));
                            if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                        }
            return null;
        }
        static GameObject FindActive(GameObject g, string name)
        {
            if (!g.m_Active) return null;
            if (g.name == name) return g;
            foreach (Transform c in g.m_Transform.m_Children)
            {
                GameObject r = FindActive(c.m_GameObject, name);
                if (r != null) return r;
            }
            return null;
        }
        internal static IEnumerable<GameObject> Walk(GameObject g)
        {
            yield return g;
            foreach (Transform c in g.m_Transform.m_Children.ToArray())
                foreach (GameObject d in Walk(c.m_GameObject)) yield return d;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (m_Destroyed || componentType == null || componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType)) return null;
            if (typeof(Transform).IsAssignableFrom(componentType)) return null;
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (EngineLoop.Building) EngineLoop.s_ToFill.Add(c);
            else if (m_Placeholder) Placeholders.Fill(c, this);
            if (c is MonoBehaviour mb) EngineLoop.Register(mb);
            return c;
        }

        internal Component GetComponentReal(Type t)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && t.IsInstanceOfType(c)) return c;
            return null;
        }
        internal Component AutoAdd(Type t)
        {
            if (!m_Placeholder || t.IsInterface || t.IsAbstract || !typeof(Component).IsAssignableFrom(t)) return null;
            // an object built from a prefab file carries only the game scripts that the file lists
            if (m_FromFile && Cloner.IsGameScript(t)) return null;
            // a copy of a blank prefab that already carries a game script is that script's prefab: another game script is not on it
            if (m_Copy && Cloner.IsGameScript(t) && m_Components.Exists(c => Cloner.IsGameScript(c.GetType()))) return null;
            return AddComponent(t);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        /// <summary>
        /// On a placeholder object, a missing component is added and returned instead of null,
        /// unlike Unity, whose GetComponent never adds one. An existing component is always found
        /// first.
        /// </summary>
        public Component GetComponent(Type type) => GetComponentReal(type) ?? AutoAdd(type);
        public T[] GetComponents<T>() => Cast<T>(Collect(typeof(T), false, true, false));
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Cast<T>(Collect(typeof(T), true, includeInactive, false));
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            foreach (Component c in Collect(type, false, false, true)) return c;
            return null;
        }

        static T[] Cast<T>(List<Component> list)
        {
            var a = new T[list.Count];
            for (int i = 0; i < a.Length; i++) a[i] = (T)(object)list[i];
            return a;
        }
        List<Component> Collect(Type t, bool children, bool includeInactive, bool parents)
        {
            var list = new List<Component>();
            if (parents)
            {
                for (Transform p = m_Transform; p != null; p = p.m_Parent)
                    if (includeInactive || p.m_GameObject.activeInHierarchy) AddMatches(p.m_GameObject, t, list);
            }
            else if (children) CollectChildren(this, t, includeInactive, list);
            else AddMatches(this, t, list);
            return list;
        }
        static void CollectChildren(GameObject g, Type t, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            AddMatches(g, t, list);
            foreach (Transform c in g.m_Transform.m_Children) CollectChildren(c.m_GameObject, t, includeInactive, list);
        }
        static void AddMatches(GameObject g, Type t, List<Component> list)
        {
            foreach (Component c in g.m_Components)
                if (!c.m_Destroyed && t.IsInstanceOfType(c)) list.Add(c);
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !c.m_Destroyed) received |= mb.CallByName(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        internal override string GetName() => m_GameObject != null ? m_GameObject.name : base.GetName();
        internal override void SetName(string v) { if (m_GameObject != null) m_GameObject.name = v; else base.SetName(v); }
        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
        public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; OnEnabledChanged(); }
        }
        internal virtual void OnEnabledChanged() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_OnEnableCalled, m_Started;
        internal Messages m_Messages;
        internal Messages Msgs => m_Messages ??= Messages.For(GetType());

        internal override void OnEnabledChanged()
        {
            if (!m_Awoken || m_GameObject == null || !m_GameObject.activeInHierarchy || m_Destroyed) return;
            if (enabled && !m_OnEnableCalled) { m_OnEnableCalled = true; Call(Msgs.OnEnable); }
            else if (!enabled && m_OnEnableCalled) { m_OnEnableCalled = false; Call(Msgs.OnDisable); }
        }

        internal object Call(MethodInfo m, object arg = null)
        {
            if (m == null) return null;
            try
            {
                object r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
                return r is IEnumerator e && m.ReturnType == typeof(IEnumerator) ? StartCoroutine(e) : r;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            return null;
        }

        internal bool CallByName(string name, object arg)
        {
            MethodInfo m = Messages.Find(GetType(), name, arg != null);
            if (m == null) return false;
            Call(m, arg);
            return true;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_GameObject == null || !m_GameObject.activeInHierarchy || m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartRoutine(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, value != null);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            object r;
            try { r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); return null; }
            if (!(r is IEnumerator e)) return null;
            Coroutine c = StartCoroutine(e);
            if (c != null) c.m_MethodName = methodName;
            return c;
        }
        public void StopCoroutine(IEnumerator routine) => EngineLoop.StopRoutines(this, c => c.m_Root == routine);
        public void StopCoroutine(Coroutine routine) => EngineLoop.StopRoutines(this, c => c == routine);
        public void StopCoroutine(string methodName) => EngineLoop.StopRoutines(this, c => c.m_MethodName == methodName);
        public void StopAllCoroutines() => EngineLoop.StopRoutines(this, c => true);

        public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time, -1f);

    }

    internal sealed class Messages
    {
        static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();
        public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy;

        public static Messages For(Type t)
        {
            if (s_Cache.TryGetValue(t, out Messages m)) return m;
            m = new Messages
            {
                Awake = Search(t, "Awake", false), OnEnable = Search(t, "OnEnable", false), Start = Search(t, "Start", false),
                Update = Search(t, "Update", false), FixedUpdate = Search(t, "FixedUpdate", false), LateUpdate = Search(t, "LateUpdate", false),
                OnDisable = Search(t, "OnDisable", false), OnDestroy = Search(t, "OnDestroy", false),
            };
            return s_Cache[t] = m;
        }

        static readonly Dictionary<(Type, string, bool), MethodInfo> s_ByName = new Dictionary<(Type, string, bool), MethodInfo>();
        public static MethodInfo Find(Type t, string name, bool withArg)
        {
            if (!s_ByName.TryGetValue((t, name, withArg), out MethodInfo m)) s_ByName[(t, name, withArg)] = m = Search(t, name, withArg);
            return m;
        }
        static MethodInfo Search(Type t, string name, bool withArg)
        {
            MethodInfo fallback = null;
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == (withArg ? 1 : 0)) return m;
                    if (n <= 1 && fallback == null) fallback = m;
                }
            return fallback;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent == null ? value : Inv(m_Parent.rotation) * value;
        }
        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Mul(m_Parent.lossyScale, m_LocalScale);
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_LocalRotation * Mul(m_LocalScale, p) + m_LocalPosition;
            return m_Parent == null ? v : m_Parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Inv(m_LocalRotation) * ((m_Parent == null ? p : m_Parent.InverseTransformPoint(p)) - m_LocalPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;
        static Quaternion Inv(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public void Translate(Vector3 translation) => position += rotation * translation;
        public void Rotate(Vector3 eulers) => m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index)
        {
            if (m_GameObject.m_Placeholder)
                while (m_Children.Count <= index && index < 1000) Placeholders.Make(m_GameObject, "Child" + m_Children.Count, null);
            if (index < 0 || index >= m_Children.Count) throw new IndexOutOfRangeException("Transform child out of bounds");
            return m_Children[index];
        }
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();
        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.m_Parent) if (t == p) return true;
            return false;
        }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent || m_Destroyed) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("Cannot make a transform a child of itself"); return; }
            GameObject go = m_GameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            int scene = root.m_GameObject.m_Scene;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else EngineLoop.RemoveRoot(go);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            else EngineLoop.AddRoot(go, scene);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            if (wasActive != go.activeInHierarchy) EngineLoop.ActivationChanged(go, !wasActive);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.m_Children)
                    if (c.m_GameObject.name == part && !c.m_Destroyed) { next = c; break; }
                // On a placeholder object, a missing path part creates a child of that name
                // instead of making Find return null as in Unity.
                if (next == null && t.m_GameObject.m_Placeholder) next = Placeholders.Make(t.m_GameObject, part, null).m_Transform;
                if (next == null) return null;
                t = next;
            }
            return t;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            foreach (string n in new[] { "Awake", "OnEnable" })
            {
                MethodInfo m = type.GetMethod(n, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                try { m?.Invoke(so, null); } catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            }
            return so;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// These attributes discard their arguments, while Unity's keep them in public fields (header,
    /// tooltip, min and max).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
