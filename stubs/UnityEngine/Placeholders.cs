// Stand-in for Unity's serialized data (inspector fields, prefabs, Instantiate copies, Resources, TextAsset): blank placeholders instead of authored scenes and assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class Placeholders
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fill = new Dictionary<Type, FieldInfo[]>();

        internal static GameObject Make(GameObject parent, string name, Component owner)
        {
            var g = new GameObject(name) { m_Placeholder = true, m_PhDepth = parent.m_PhDepth + (owner != null ? 1 : 0) };
            g.m_PhChain = parent.m_PhChain == null ? new List<Component>() : new List<Component>(parent.m_PhChain);
            if (owner != null) g.m_PhChain.Add(owner);
            g.m_Transform.SetParent(parent.m_Transform, false);
            return g;
        }

        // Fills the null inspector fields of a scene or placeholder component; a component field takes a
        // matching component of the same object or of the placeholder chain above, else a new placeholder.
        internal static void Fill(Component c, GameObject go)
        {
            Type ct = c.GetType();
            if (go.m_PhDepth > 3 || go.m_PhChain != null && go.m_PhChain.Exists(x => x.GetType() == ct)) return;
            if (!s_Fill.TryGetValue(ct, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                foreach (FieldInfo f in Cloner.Fields(ct))
                    // a hidden field is still serialized: its list, array or string comes back empty, not null
                    if (Cloner.IsSerialized(f) && !f.FieldType.IsValueType && (!f.IsDefined(typeof(HideInInspector), true)
                        || f.FieldType == typeof(string) || f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))) list.Add(f);
                s_Fill[ct] = fields = list.ToArray();
            }
            foreach (FieldInfo f in fields)
            {
                if (f.GetValue(c) != null) continue;
                object v = Blank(f.FieldType, f.Name, go, c);
                if (v != null) f.SetValue(c, v);
            }
        }

        static object Blank(Type ft, string name, GameObject go, Component owner)
        {
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            // an authored list of objects (a prefab's pages) holds one blank entry
            if (ft == typeof(List<GameObject>)) return new List<GameObject> { Make(go, name + "0", owner) };
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            // a scene root's fields stand for widgets drawn inside the UI (a table inside its scroll view): a placeholder holds them
            GameObject At() => go.m_Placeholder || owner == null ? go : Make(go, name + "Parent", null);
            // An unassigned GameObject, Transform or component field becomes a new placeholder
            // object here, and an asset field becomes a blank asset, whereas Unity leaves a
            // reference that was never assigned null.
            if (ft == typeof(GameObject)) return Hidden(Make(At(), name, owner));
            if (ft == typeof(Transform)) return Make(At(), name, owner).m_Transform;
            if (typeof(Component).IsAssignableFrom(ft))
            {
                if (ft.IsAbstract || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) return null;
                foreach (Component x in go.m_Components)
                    if (x != owner && ft.IsInstanceOfType(x) && x) return x;
                for (int i = (go.m_PhChain?.Count ?? 0) - 1; i >= 0; i--)
                    if (ft.IsInstanceOfType(go.m_PhChain[i]) && go.m_PhChain[i]) return go.m_PhChain[i];
                return Hidden(Make(At(), name, owner)).GetComponent(ft);
            }
            if (typeof(Object).IsAssignableFrom(ft)) return ft.IsAbstract ? null : Asset(ft, name);
            if (Cloner.IsUserSerializable(ft)) return Activator.CreateInstance(ft, true);
            return null;
        }

        // the editor's pop-up panels start hidden; the code shows them with SetActive(true).
        // The …BackPanel holders that the code instantiates market/reward pop-ups into stay shown.
        static GameObject Hidden(GameObject g)
        {
            if (g.name.EndsWith("Panel") && (!g.name.EndsWith("BackPanel") || g.name.EndsWith("FeedBackPanel"))) g.SetActive(false);
            return g;
        }

        internal static Object Asset(Type t, string name)
        {
            if (t.IsAbstract || t == typeof(Object)) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(t)) { ScriptableObject so = ScriptableObject.CreateInstance(t); so.name = name; return so; }
            if (t == typeof(GameObject)) return Prefab(name);
            if (typeof(Component).IsAssignableFrom(t)) return Prefab(name).GetComponent(t);
            try
            {
                var o = (Object)Activator.CreateInstance(t, true);
                o.name = name;
                return o;
            }
            catch (MissingMethodException) { return null; }
        }

        internal static GameObject Prefab(string name) => new GameObject(name, false) { m_Placeholder = true, m_Asset = true };
    }

    internal static class Cloner
    {
        static readonly object Skip = new object();
        static readonly Dictionary<Type, FieldInfo[]> s_Copy = new Dictionary<Type, FieldInfo[]>();

        internal static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsLiteral) yield return f;
        }

        internal static bool IsSerialized(FieldInfo f) => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        internal static bool IsUserSerializable(Type t) =>
            t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
            && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System") && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        internal static bool IsGameScript(Type t) => t.Assembly.GetName().Name == "Assembly-CSharp";

        // Game scripts copy their serialized fields as Unity does; other stand-ins keep all their plain state.
        static FieldInfo[] CopyFields(Type t)
        {
            if (s_Copy.TryGetValue(t, out FieldInfo[] a)) return a;
            bool all = !IsGameScript(t);
            var list = new List<FieldInfo>();
            foreach (FieldInfo f in Fields(t))
                if (all || IsSerialized(f)) list.Add(f);
            return s_Copy[t] = list.ToArray();
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a && a.Rank == 1)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { object e = CopyValue(a.GetValue(i), map, depth + 1); na.SetValue(e == Skip ? a.GetValue(i) : e, i); }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) { object e = CopyValue(x, map, depth + 1); nl.Add(e == Skip ? x : e); }
                return nl;
            }
            // At nesting depth six or more a serializable object is not copied: a field keeps the
            // new object's default and an array or list element keeps the original reference,
            // whereas Unity's serialization limit is ten levels.
            if (depth < 6 && IsUserSerializable(t))
            {
                object n = Activator.CreateInstance(t, true);
                for (Type x = t; x != null && x != typeof(object); x = x.BaseType)
                    foreach (FieldInfo f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Private fields without SerializeField and readonly fields of a nested
                        // serializable object are copied too, unlike Unity, which clones only the
                        // fields it serializes.
                        if (f.IsLiteral || f.IsNotSerialized) continue;
                        object e = CopyValue(f.GetValue(v), map, depth + 1);
                        if (e != Skip) f.SetValue(n, e);
                    }
                return n;
            }
            return Skip;
        }

        internal static Object Clone(Object original, Transform parent, bool worldStays, bool setPose, Vector3 pos, Quaternion rot)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            EngineLoop.BeginDefer();
            GameObject clone = null;
            try
            {
                clone = CopyTree(src, map, null);
                foreach (KeyValuePair<object, object> kv in map)
                    if (kv.Key is Component sc && !(sc is Transform))
                        foreach (FieldInfo f in CopyFields(sc.GetType()))
                        {
                            object v = CopyValue(f.GetValue(sc), map, 0);
                            if (v != Skip) f.SetValue(kv.Value, v);
                        }
                clone.name = src.name + "(Clone)";
                Transform ct = clone.m_Transform, st = src.m_Transform;
                if (parent != null) { ct.m_Parent = parent; parent.m_Children.Add(ct); }
                else EngineLoop.AddRoot(clone, EngineLoop.CurrentSceneHandle);
                if (setPose) { ct.position = pos; ct.rotation = rot; }
                else if (worldStays) { ct.position = st.position; ct.rotation = st.rotation; }
                foreach (object v in map.Values)
                    if (v is MonoBehaviour mb) EngineLoop.Register(mb);
            }
            finally { EngineLoop.EndDefer(clone); }
            return src == original ? clone : (Object)map[original];
        }

        static GameObject CopyTree(GameObject s, Dictionary<object, object> map, Transform parent)
        {
            var g = new GameObject(s.name, false)
            {
                m_Active = s.m_Active, m_Placeholder = s.m_Placeholder, m_FromFile = s.m_FromFile, m_Copy = true, m_PhDepth = s.m_PhDepth, m_PhChain = s.m_PhChain,
                layer = s.layer, tag = s.tag,
            };
            Transform t = g.m_Transform, st = s.m_Transform;
            map[s] = g;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
            foreach (Component c in s.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = g;
                g.m_Components.Add(nc);
                if (c is Behaviour b) ((Behaviour)nc).enabled = b.enabled;
                map[c] = nc;
            }
            foreach (Transform child in st.m_Children)
                if (!child.m_Destroyed) CopyTree(child.m_GameObject, map, t);
            return g;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes; this.name = name; }
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public byte[] bytes => m_Bytes;
        public override string ToString() => text;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly string[] s_TextExt = { ".txt", ".csv", ".json", ".bytes", ".xml", ".html", ".htm", ".yaml", ".fnt" };

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type t = systemTypeInstance ?? typeof(Object);
            string file = FindFile(path, s_TextExt);
            if (file != null && t.IsAssignableFrom(typeof(TextAsset)))
            {
                if (!s_Cache.TryGetValue("text|" + path, out Object ta))
                    s_Cache["text|" + path] = ta = new TextAsset(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file));
                return ta;
            }
            if (t == typeof(TextAsset)) return null;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (t == typeof(Object))
            {
                string head = path.TrimStart('/').ToLowerInvariant();
                // With no type given, a path starting with sound or audio loads as an AudioClip
                // and any other path as a GameObject, whereas Unity returns whatever asset is
                // stored at the path.
                t = head.StartsWith("sound") || head.StartsWith("audio") ? typeof(AudioClip) : typeof(GameObject);
            }
            bool prefab = t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
            string key = (prefab ? "prefab|" : t.FullName + "|") + path;
            if (!s_Cache.TryGetValue(key, out Object o) || !o)
            {
                // the prefab or asset file that the editor wrote for this path, else blank
                string own = FindFile(path, prefab ? ".prefab" : ".asset");
                // A path with no prefab or asset file still yields a blank placeholder where one
                // can be made, unlike Unity, where Resources.Load returns null for a missing path.
                s_Cache[key] = o = own != null ? (prefab ? PrefabFile.Prefab(own, name) : PrefabFile.Asset(own, t, name))
                    : prefab ? Placeholders.Prefab(name) : Placeholders.Asset(t, name);
            }
            return prefab && t != typeof(GameObject) && o is GameObject g ? g.GetComponent(t) : o;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // The operation completes at once and unloads nothing, so every cached resource stays
            // loaded, whereas Unity frees assets that are no longer referenced.
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        static string FindFile(string path, params string[] exts)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
                if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full) && Array.IndexOf(exts, Path.GetExtension(f).ToLowerInvariant()) >= 0) return f;
            return null;
        }
    }
}
